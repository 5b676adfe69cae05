/*
 * Drives a character's eye blend shapes on a SkinnedMeshRenderer every frame: timed blinks, either
 * target tracking or random gaze changes, and a set of custom shapes that ramp up or decay. Update
 * is the hub. It reports custom shape on/off changes, schedules blinks through the BlinkEyes
 * coroutine, then either maps a look target into four directional weights or lets UpdatePositions
 * ease toward lookPosition, and finally steps the custom shape weights and may start a random
 * timed override. Look and blink status is sent to receiver objects by SendMessage or
 * BroadcastMessage once a gaze reaches its pose. Timers hold Time.time deadlines, which OnEnable
 * and the public setters reset to now.
 */
using UnityEngine;
using System.Collections;

namespace CrazyMinnow.SALSA
{
    [AddComponentMenu("Crazy Minnow Studio/RandomEyes3D")]
    public class RandomEyes3D : MonoBehaviour
    {
        // MonoSingleton instance
        public static RandomEyes3D instance;

        /// <summary>
        /// Mesh whose blend shape weights are read and written; taken from the same GameObject in
        /// Start when left unassigned.
        /// </summary>
        public SkinnedMeshRenderer skinnedMeshRenderer;

        // target look tracking
        public GameObject eyePosition;
        public GameObject eyePosVerify;
        /// <summary>
        /// When non-null, Update tracks this object instead of picking random gazes; its position
        /// is read in eyePosition's local space, so eyePosition must be set whenever this is.
        /// </summary>
        public GameObject lookTarget;
        /// <summary>
        /// Flips the sign mapping of the horizontal offset, so a target on the local +x side drives
        /// the left shape instead of the right.
        /// </summary>
        public bool invertTracking = false;

        // status broadcast configuration
        public bool broadcast;
        public bool expandBroadcast;
        /// <summary>
        /// Objects that get RandomEyes_OnLookStatusChanged; only used when broadcast is true.
        /// </summary>
        public GameObject[] broadcastReceivers;
        /// <summary>
        /// When true, each receiver and all of its children get the message through
        /// BroadcastMessage; otherwise only the receiver object's own components get it through
        /// SendMessage.
        /// </summary>
        public bool propagateToChildren;
        /// <summary>
        /// Set by Look and cleared by UpdatePositions once the pose is reached and reported, so
        /// each gaze request yields at most one look status message.
        /// </summary>
        public bool broadcastNeeded;
        /// <summary>
        /// Enables RandomEyes_OnCustomShapeChanged messages when a custom shape's isOn flag flips.
        /// </summary>
        public bool broadcastCS;
        public bool expandBroadcastCS;
        public GameObject[] broadcastCSReceivers;
        public bool propagateToChildrenCS;

        // custom shape configuration
        public int selectedCustomShape;
        /// <summary>
        /// Names indexed by selectedCustomShape; Update reads
        /// dynamicCustomShapes[selectedCustomShape] every frame, so the array must be non-null and
        /// the index in range. An entry equal to "None" means no named shape is selected.
        /// </summary>
        public string[] dynamicCustomShapes;
        /// <summary>
        /// Compared each frame with its previous value; a change means shapes were added or removed
        /// and the isOn snapshot is rebuilt.
        /// </summary>
        public int customShapeCount;
        public bool expandCustomShapes;
        public RandomEyesCustomShape[] customShapes;
        /// <summary>
        /// While true, ReportWarnings logs inspectorErrorTxt once per second.
        /// </summary>
        public bool inspectorErrors = false;

        #region Random Look
        /// <summary>
        /// Blend shape indices on skinnedMeshRenderer for the four gaze directions; the defaults
        /// point at indices 3 to 6.
        /// </summary>
        public int lookUpIndex = 3;
        public int lookDownIndex = 4;
        public int lookLeftIndex = 5;
        public int lookRightIndex = 6;
        /// <summary>
        /// Runs once, after OnEnable. Seeds a random starting gaze when randomEyes is on, anchors
        /// every timer to now, starts the warning loop and snapshots each custom shape's isOn so
        /// Update reports only later changes.
        /// </summary>
        void Start()
        {
            instance = this;

            if(skinnedMeshRenderer == null)
                skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();

            // Random.Range with int arguments excludes the upper bound, so this draws 0 through 8
            // and casts it to a look position.
            if (randomEyes)
                lookPosition = (RandomEyesLook.Position)Random.Range(0, 9);
            // Recording the start gaze makes the first random pick in Update differ from it.
            lastPosition = lookPosition;
            // Each timer holds the next deadline in Time.time seconds; setting it to now makes the
            // first blink, gaze change and random custom shape due on the following frame, since
            // Update tests with a strict greater-than.
            blinkTimer = Time.time;
            randomTimer = Time.time;
            customShapeTimer = Time.time;
            StartCoroutine(ReportWarnings());
            prevCustomShapeCount = customShapeCount;
            prevRandomCustomShapes = randomCustomShapes;
            // Sized by customShapeCount but filled over customShapes, so customShapeCount must be
            // at least customShapes.Length or this loop throws IndexOutOfRangeException; the same
            // holds for the rebuild and the compare loop in Update.
            prevIsOn = new bool[customShapeCount];
            for (int i = 0; i < customShapes.Length; ++i)
                prevIsOn[i] = customShapes[i].isOn;
        }

        /// <summary>
        /// Re-anchors the timers whenever the component is enabled. Update advances deadlines by
        /// adding to the old value rather than to the current time, so a deadline left far in the
        /// past while disabled would otherwise fire on several consecutive frames until it caught
        /// up.
        /// </summary>
        void OnEnable()
        {
            blinkTimer = Time.time;
            randomTimer = Time.time;
            customShapeTimer = Time.time;
            prevCustomShapeCount = customShapeCount;
            prevRandomCustomShapes = randomCustomShapes;
        }

        /// <summary>
        /// Gaze that UpdatePositions eases toward while lookTarget is null; written by Look and by
        /// the random picker in Update.
        /// </summary>
        public RandomEyesLook.Position lookPosition = RandomEyesLook.Position.Forward;
        public bool randomEyes = true;
        /// <summary>
        /// Upper bound in seconds for the gap between random gazes; the lower bound is fixed at
        /// 0.25.
        /// </summary>
        public float maxRandomInterval = 2f;

        Vector3 direction;
        /// <summary>
        /// Step size handed to SalsaUtility.LerpRangeOfMotion for every gaze weight on each call of
        /// UpdatePositions.
        /// </summary>
        [Range(0, 100)]
        public float blendSpeed = 10f;
        /// <summary>
        /// Peak gaze weight: random gazes ease toward it, tracking weights are clamped against it,
        /// and reaching it triggers the look status message.
        /// </summary>
        [Range(0, 100)]
        public float rangeOfMotion = 50f;
        /// <summary>
        /// Weight per unit of local offset in tracking mode: a target 1.5 units above eyePosition
        /// with the default 20 gives an up value of 30 before clamping.
        /// </summary>
        public int lookIncrement = 20;
        /// <summary>
        /// Last weights written to the four gaze shapes; tracking and random mode share them, so
        /// switching modes continues from the current pose.
        /// </summary>
        float currentUpVal = 0f;
        float currentRightVal = 0f;
        float currentLeftVal = 0f;
        float currentDownVal = 0f;

        /// <summary>
        /// Deadline for the next random gaze pick.
        /// </summary>
        float randomTimer;
        /// <summary>
        /// Previous random pick, used to force every new pick to differ from it.
        /// </summary>
        RandomEyesLook.Position lastPosition;

        public bool blink = true;
        /// <summary>
        /// Blink deadlines advance by 0.25 up to this many seconds; with the default 3, a roll of
        /// 1.8 after a blink due at 10 s schedules the next at 11.8 s.
        /// </summary>
        public float maxBlinkInterval = 3f;
        /// <summary>
        /// Seconds the blink shape is held at full weight 100.
        /// </summary>
        public float blinkDuration = .05f;
        public int blinkIndex = 7;
        float blinkTimer;
        /// <summary>
        /// True while a BlinkEyes coroutine holds the lids closed; random gaze picks pause
        /// meanwhile.
        /// </summary>
        bool isBlinking;


        public int broadcastReceiversCount = 1;
        /// <summary>
        /// Sends the status to every look receiver. With DontRequireReceiver an object lacking a
        /// RandomEyes_OnLookStatusChanged method is passed over without error; an empty array sends
        /// nothing.
        /// </summary>
        private void LookStatusChanged(RandomEyesLookStatus randomEyesStatus)
        {
            if (broadcastReceivers.Length > 0)
            {
                if (propagateToChildren)
                {
                    for (int i = 0; i < broadcastReceivers.Length; ++i)
                    {
                        broadcastReceivers[i].BroadcastMessage("RandomEyes_OnLookStatusChanged", randomEyesStatus, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    for (int i = 0; i < broadcastReceivers.Length; ++i)
                    {
                        broadcastReceivers[i].SendMessage("RandomEyes_OnLookStatusChanged", randomEyesStatus, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry to request a gaze. Blink is not a gaze pose and is ignored, leaving
        /// lookPosition as it was. Any other value, even the current one, re-arms broadcastNeeded
        /// so the arrival is reported again. The request is only visible while lookTarget is null,
        /// since tracking mode never reads lookPosition.
        /// </summary>
        public void Look(RandomEyesLook.Position position)
        {
            if (position != RandomEyesLook.Position.Blink)
            {
                lookPosition = position;
                broadcastNeeded = true;
            }
        }
        #endregion

        #region Custom Shapes
        /// <summary>
        /// When true, Update now and then overrides a random custom shape for a random time, with
        /// speed, range and duration drawn from the Min/Max pairs below.
        /// </summary>
        public bool randomCustomShapes = true;
        public float maxCustomShapeInterval = 3f;
        float customShapeTimer;
        /// <summary>
        /// Name of the most recent random custom shape pick.
        /// </summary>
        string randomShape = "";
        public float randomCSBlendSpeedMin = .75f;
        public float randomCSBlendSpeedMax = 6f;
        public float randomCSRangeOfMotionMin = 20f;
        public float randomCSRangeOfMotionMax = 60f;
        public float randomCSDurationMin = .25f;
        public float randomCSDurationMax = 3.5f;
        /// <summary>
        /// Values seen on the previous frame, used to detect changes to randomCustomShapes,
        /// customShapeCount and each shape's isOn.
        /// </summary>
        bool prevRandomCustomShapes;
        int prevCustomShapeCount;
        bool[] prevIsOn;

        public int broadcastCSReceiversCount = 1;
        /// <summary>
        /// Holds the status object built for the most recent custom shape message.
        /// </summary>
        RandomEyesCustomShapeStatus customShape;
        /// <summary>
        /// Same delivery as LookStatusChanged, but using the custom shape receiver list and its own
        /// propagate flag.
        /// </summary>
        private void CustomShapeChanged(RandomEyesCustomShapeStatus customShape)
        {
            if (broadcastCSReceivers.Length > 0)
            {
                if (propagateToChildrenCS)
                {
                    for (int i = 0; i < broadcastCSReceivers.Length; ++i)
                    {
                        broadcastCSReceivers[i].BroadcastMessage("RandomEyes_OnCustomShapeChanged", customShape, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    for (int i = 0; i < broadcastCSReceivers.Length; ++i)
                    {
                        broadcastCSReceivers[i].SendMessage("RandomEyes_OnCustomShapeChanged", customShape, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        /// <summary>
        /// Scratch weight for the custom shape loops in Update.
        /// </summary>
        float currentCustomShapeVal;
        #endregion

        /// <summary>
        /// Per-frame order: report isOn flips since the last snapshot, maybe start a blink, drive
        /// the gaze by tracking or random mode, step the custom shape weights, maybe start a random
        /// custom shape, then store this frame's values for the next frame's change checks.
        /// </summary>
        void Update()
        {
            // we support dynamically added custom shapes, so we handle that here
            int index = -1;
            // Rebuilding from current values keeps new or moved entries from being reported as
            // changes.
            if (prevCustomShapeCount != customShapeCount)
            {
                prevIsOn = new bool[customShapeCount];
                for (int i = 0; i < customShapes.Length; ++i)
                    prevIsOn[i] = customShapes[i].isOn;
            }

            for (int i = 0; i < customShapes.Length; ++i)
            {
                // prevIsOn is refreshed only inside this branch, so while broadcastCS is off a
                // flip stays remembered and is reported on the first frame after broadcastCS is
                // turned on.
                if (broadcastCS && prevIsOn[i] != customShapes[i].isOn)
                {
                    // A fresh status object per message, so a receiver keeping it does not see
                    // later changes.
                    customShape = new RandomEyesCustomShapeStatus();
                    customShape.instance = this;
                    customShape.shapeIndex = customShapes[i].shapeIndex;
                    customShape.shapeName = customShapes[i].shapeName;
                    customShape.overrideOn = customShapes[i].overrideOn;
                    customShape.isOn = customShapes[i].isOn;
                    customShape.blendSpeed = customShapes[i].blendSpeed;
                    customShape.rangeOfMotion = customShapes[i].rangeOfMotion;
                    CustomShapeChanged(customShape);
                    prevIsOn[i] = customShapes[i].isOn;
                }
            }

            if (blink)
            {
                // Blink scheduling runs in both tracking and random mode.
                if(Time.time > blinkTimer)
                {
                    // The deadline moves before the coroutine starts, so this branch fires once
                    // per deadline.
                    blinkTimer += Random.Range(.25f, maxBlinkInterval);
                    StartCoroutine(BlinkEyes(blinkDuration));                    
                }
            }

            if (lookTarget != null)
            {
                // Target offset in eyePosition's local space; y drives up and down, x drives left
                // and right.
                direction = eyePosition.transform.InverseTransformPoint(lookTarget.transform.position);

                // Up and down always get opposite signs: y = 0.5 with lookIncrement 20 gives up 10
                // and down -10, and both then pass through SalsaUtility.ClampValue with
                // rangeOfMotion.
                if (direction.y >= 0)
                {
                    currentUpVal = lookIncrement * direction.y;
                    currentDownVal = -lookIncrement * direction.y;
                }
                if (direction.y < 0)
                {
                    currentUpVal = lookIncrement * direction.y;
                    currentDownVal = -lookIncrement * direction.y;
                }

                if (invertTracking)
                {
                    if (direction.x < 0)
                    {
                        currentLeftVal = lookIncrement * direction.x;
                        currentRightVal = -lookIncrement * direction.x;
                    }
                    if (direction.x >= 0)
                    {
                        currentLeftVal = lookIncrement * direction.x;
                        currentRightVal = -lookIncrement * direction.x;
                    }
                }
                else
                {
                    // Default mapping: a target toward local +x raises right and lowers left; x =
                    // -2 with lookIncrement 20 gives left 40 and right -40 before clamping.
                    if (direction.x >= 0)
                    {
                        currentLeftVal = -lookIncrement * direction.x;
                        currentRightVal = lookIncrement * direction.x;
                    }
                    if (direction.x < 0)
                    {
                        currentLeftVal = -lookIncrement * direction.x;
                        currentRightVal = lookIncrement * direction.x;
                    }
                }

                // All four weights are limited by SalsaUtility.ClampValue against rangeOfMotion
                // before they reach the mesh.
                currentUpVal = SalsaUtility.ClampValue(currentUpVal, rangeOfMotion);
                currentDownVal = SalsaUtility.ClampValue(currentDownVal, rangeOfMotion);
                currentLeftVal = SalsaUtility.ClampValue(currentLeftVal, rangeOfMotion);
                currentRightVal = SalsaUtility.ClampValue(currentRightVal, rangeOfMotion);

                // Tracking writes the weights straight to the mesh each frame with no easing,
                // unlike UpdatePositions.
                skinnedMeshRenderer.SetBlendShapeWeight(lookUpIndex, currentUpVal);
                skinnedMeshRenderer.SetBlendShapeWeight(lookDownIndex, currentDownVal);
                skinnedMeshRenderer.SetBlendShapeWeight(lookLeftIndex, currentLeftVal);
                skinnedMeshRenderer.SetBlendShapeWeight(lookRightIndex, currentRightVal);
            }
            else
            {
                // UpdatePositions runs before a new random gaze is chosen, so a new lookPosition
                // starts moving the eyes on the next frame.
                UpdatePositions();
                if (randomEyes)
                {
                    // No gaze is picked during a blink; because the deadline keeps its old value,
                    // a pick that fell due meanwhile fires on the first frame after the blink.
                    if (!isBlinking)
                    {
                        if (Time.time > randomTimer)
                        {
                            // Adding to the old deadline keeps the rhythm of picks from drifting
                            // with frame timing.
                            randomTimer += Random.Range(.25f, maxRandomInterval);
                            lookPosition = (RandomEyesLook.Position)Random.Range(0, 9);
                            // Redraws until the pick differs from the last one; with nine equally
                            // likely values each draw repeats with probability 1/9.
                            while (lastPosition == lookPosition)
                                lookPosition = (RandomEyesLook.Position)Random.Range(0, 9);
                            // Routed through Look so broadcastNeeded is set and the arrival gets
                            // reported.
                            Look(lookPosition);
                            lastPosition = lookPosition;
                        }
                    }
                }
            }
            
            // update dynamic custom shape(s), and select the appropriate shape
            switch (dynamicCustomShapes[selectedCustomShape])
            {
                // No named shape is selected: every non-overridden shape decays by its blendSpeed
                // per frame, and overridden ones rise. Decay example: weight 10 with blendSpeed 4
                // becomes 6, then 2, then 0 with isOn cleared.
                case "None":
                    // no custom shapes are active, turn everything toward zero
                    for (int i = 0; i < customShapes.Length; ++i)
                    {
                        if (!customShapes[i].overrideOn)
                        {
                            // Reads the weight back from the mesh, so a weight set by other code
                            // on this shape index decays as well.
                            currentCustomShapeVal = skinnedMeshRenderer.GetBlendShapeWeight(customShapes[i].shapeIndex);
                            if (currentCustomShapeVal > 0)
                            {
                                currentCustomShapeVal -= customShapes[i].blendSpeed;
                                // Decay is a fixed step per frame, not scaled by Time.deltaTime,
                                // so it runs faster at higher frame rates.
                                if (currentCustomShapeVal <= 0)
                                {
                                    currentCustomShapeVal = 0;
                                    customShapes[i].isOn = false;
                                }
                                skinnedMeshRenderer.SetBlendShapeWeight(customShapes[i].shapeIndex, currentCustomShapeVal);
                            }
                        }
                        else
                        {
                            currentCustomShapeVal = skinnedMeshRenderer.GetBlendShapeWeight(customShapes[i].shapeIndex);
                            // Rising goes through SalsaUtility.LerpRangeOfMotion in the Increment
                            // direction toward the shape's rangeOfMotion.
                            currentCustomShapeVal = SalsaUtility.LerpRangeOfMotion(currentCustomShapeVal, customShapes[i].blendSpeed, customShapes[i].rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                            skinnedMeshRenderer.SetBlendShapeWeight(customShapes[i].shapeIndex, currentCustomShapeVal);
                            // isOn turns true on the frame the returned weight equals
                            // rangeOfMotion; the comparison is exact.
                            if (currentCustomShapeVal == customShapes[i].rangeOfMotion)
                                customShapes[i].isOn = true;
                        }
                    }
                    break;
                // A named shape is selected: non-overridden shapes other than index
                // selectedCustomShape decay, and any shape that is overridden or whose shapeName
                // equals the selected name rises.
                default:
                    // blend the none-custom to zero, update the selected custom
                    for (int i = 0; i < customShapes.Length; ++i)
                    {
                        if (!customShapes[i].overrideOn)
                        {
                            if (i != selectedCustomShape)
                            {
                                currentCustomShapeVal = skinnedMeshRenderer.GetBlendShapeWeight(customShapes[i].shapeIndex);
                                if (currentCustomShapeVal > 0)
                                {
                                    currentCustomShapeVal -= customShapes[i].blendSpeed;
                                    if (currentCustomShapeVal <= 0)
                                    {
                                        currentCustomShapeVal = 0;
                                        customShapes[i].isOn = false;
                                    }
                                    skinnedMeshRenderer.SetBlendShapeWeight(customShapes[i].shapeIndex, currentCustomShapeVal);
                                }
                            }
                        }
                        // Name match, not position, decides which shapes rise, so all entries
                        // sharing the selected name ramp together.
                        if (customShapes[i].overrideOn || (dynamicCustomShapes[selectedCustomShape] == customShapes[i].shapeName))
                        {
                            currentCustomShapeVal = skinnedMeshRenderer.GetBlendShapeWeight(customShapes[i].shapeIndex);
                            currentCustomShapeVal = SalsaUtility.LerpRangeOfMotion(currentCustomShapeVal, customShapes[i].blendSpeed, customShapes[i].rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                            skinnedMeshRenderer.SetBlendShapeWeight(customShapes[i].shapeIndex, currentCustomShapeVal);
                            if (currentCustomShapeVal == customShapes[i].rangeOfMotion)
                                customShapes[i].isOn = true;
                        }
                    }
                    break;
            }

            // The Length check guarantees Random.Range below has at least one shape to choose
            // from.
            if (randomCustomShapes & customShapes.Length > 0)
            {
                // restart the custom shape timer
                if (prevRandomCustomShapes != randomCustomShapes)
                {
                    customShapeTimer = Time.time;
                    prevRandomCustomShapes = randomCustomShapes;
                }
                if (Time.time > customShapeTimer)
                {
                    // Int Range excludes the upper bound, so index is a valid customShapes slot.
                    index = Random.Range(0, customShapes.Length);
                    randomShape = customShapes[index].shapeName;
                    // An already overridden pick is skipped without moving the deadline, so
                    // another pick is drawn next frame.
                    if (!customShapes[index].overrideOn)
                    {
                        // Speed and range are written before the override starts, so the ramp uses
                        // the new values from its first frame. These setters act by name, so every
                        // entry with that name changes.
                        SetCustomShapeBlendSpeed(randomShape, Random.Range(randomCSBlendSpeedMin, randomCSBlendSpeedMax));
                        SetCustomShapeRangeOfMotion(randomShape, Random.Range(randomCSRangeOfMotionMin, randomCSRangeOfMotionMax));
                        // Timed override: a duration roll of 1.2 keeps the shape overridden for
                        // 1.2 s, after which it decays by its blendSpeed.
                        SetCustomShapeOverride(randomShape, Random.Range(randomCSDurationMin, randomCSDurationMax));
                        customShapeTimer += Random.Range(.25f, maxCustomShapeInterval);
                    }
                }
            }

            // Snapshots are taken last so next frame's comparisons see this frame's values.
            prevCustomShapeCount = customShapeCount;
            prevRandomCustomShapes = randomCustomShapes;
        }


        #region Helpers
        /// <summary>
        /// Endless loop started once from Start; it checks inspectorErrors once per second, so the
        /// warning repeats in the log while the flag stays set.
        /// </summary>
        private IEnumerator ReportWarnings()
        {
            while (true)
            {
                if (inspectorErrors)
                    Debug.LogWarning(scriptName + " - " + inspectorErrorTxt);
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Public trigger for a blink of the given length, independent of the automatic schedule;
        /// each call runs its own coroutine.
        /// </summary>
        public void Blink(float duration)
        {
            StartCoroutine(BlinkEyes(duration));
        }
        /// <summary>
        /// Closes the eyes by setting the blink shape to full weight 100, waits the given seconds,
        /// sends a Blink look status if broadcast is on, then reopens to 0. The message goes out
        /// while the lids are still closed, before the reset.
        /// </summary>
        IEnumerator BlinkEyes(float duration)
        {
            isBlinking = true;
            StopCoroutine("Look");
            skinnedMeshRenderer.SetBlendShapeWeight(blinkIndex, 100f);
            yield return new WaitForSeconds(duration);
            if (broadcast)
            {
                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                randomEyesStatus.instance = this;
                randomEyesStatus.lookPosition = RandomEyesLook.Position.Blink;
                randomEyesStatus.blendSpeed = blendSpeed;
                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                LookStatusChanged(randomEyesStatus);
            }
            skinnedMeshRenderer.SetBlendShapeWeight(blinkIndex, 0f);
            isBlinking = false;
        }

        /// <summary>
        /// Eases all four gaze weights toward the pose named by lookPosition through
        /// SalsaUtility.LerpRangeOfMotion: shapes the pose needs move in the Increment direction,
        /// the rest Decrement. When broadcast and broadcastNeeded are both set and the needed
        /// shapes have reached rangeOfMotion, one status message is sent and broadcastNeeded is
        /// cleared.
        /// </summary>
        private void UpdatePositions()
        {
            RandomEyesLookStatus randomEyesStatus;
            // A lookPosition with no case here leaves the four values untouched; they are still
            // written to the mesh below.
            switch (lookPosition)
            {
                // Diagonal poses raise two shapes and report only once both reach rangeOfMotion;
                // with rangeOfMotion 50, up at 50 and right at 48 waits for another frame.
                case RandomEyesLook.Position.UpRight:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentUpVal >= rangeOfMotion && currentRightVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.UpRight;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                case RandomEyesLook.Position.Up:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentUpVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.Up;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                case RandomEyesLook.Position.UpLeft:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentUpVal >= rangeOfMotion && currentLeftVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.UpLeft;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                case RandomEyesLook.Position.Right:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentRightVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.Right;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                // Forward lowers all four and reports only when every weight is exactly 0, not at
                // rangeOfMotion.
                case RandomEyesLook.Position.Forward:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentUpVal == 0 && currentRightVal == 0 && currentLeftVal == 0 && currentDownVal == 0)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.Forward;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                case RandomEyesLook.Position.Left:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);

                    if (broadcast && broadcastNeeded && currentLeftVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.Left;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
                case RandomEyesLook.Position.DownRight:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);

                    if (broadcast && broadcastNeeded && currentRightVal >= rangeOfMotion && currentDownVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.DownRight;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }
                    
                    break;
                case RandomEyesLook.Position.Down:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);

                    if (broadcast && broadcastNeeded && currentDownVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.Down;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }
                    break;
                case RandomEyesLook.Position.DownLeft:

                    currentUpVal = SalsaUtility.LerpRangeOfMotion(currentUpVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentRightVal = SalsaUtility.LerpRangeOfMotion(currentRightVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
                    currentLeftVal = SalsaUtility.LerpRangeOfMotion(currentLeftVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);
                    currentDownVal = SalsaUtility.LerpRangeOfMotion(currentDownVal, blendSpeed, rangeOfMotion, SalsaUtility.BlendDirection.Increment);

                    if (broadcast && broadcastNeeded && currentLeftVal >= rangeOfMotion && currentDownVal >= rangeOfMotion)
                    {
                        randomEyesStatus = new RandomEyesLookStatus();
                        randomEyesStatus.instance = this;
                        randomEyesStatus.lookPosition = RandomEyesLook.Position.DownLeft;
                        randomEyesStatus.blendSpeed = blendSpeed;
                        randomEyesStatus.rangeOfMotion = rangeOfMotion;
                        LookStatusChanged(randomEyesStatus);
                        broadcastNeeded = false;
                    }

                    break;
            }

            // Written on every call, so the mesh follows these fields even when the switch changed
            // nothing.
            skinnedMeshRenderer.SetBlendShapeWeight(lookUpIndex, currentUpVal);
            skinnedMeshRenderer.SetBlendShapeWeight(lookRightIndex, currentRightVal);
            skinnedMeshRenderer.SetBlendShapeWeight(lookLeftIndex, currentLeftVal);
            skinnedMeshRenderer.SetBlendShapeWeight(lookDownIndex, currentDownVal);
        }

        /// <summary>
        /// Switches between tracking (non-null) and random gaze (null). Passing null while no
        /// target is set does nothing; otherwise the blink and gaze timers restart at now so
        /// neither fires a backlog.
        /// </summary>
        public void SetLookTarget(GameObject obj)
        {
            if (obj != null || lookTarget != null)
            {
                blinkTimer = Time.time;
                randomTimer = Time.time;
                lookTarget = obj;
            }
        }

        /// <summary>
        /// Restarts the blink timer as well as the gaze timer.
        /// </summary>
        public void SetRandomEyes(bool status)
        {
            randomEyes = status;
            blinkTimer = Time.time;
            randomTimer = Time.time;
        }

        /// <summary>
        /// Restarting the timer keeps a stale deadline from firing a burst of blinks once blinking
        /// is turned back on.
        /// </summary>
        public void SetBlink(bool status)
        {
            blink = status;
            blinkTimer = Time.time;
        }

        /// <summary>
        /// Restarts the custom shape deadline at now along with the flag.
        /// </summary>
        public void SetCustomShapeRandom(bool status)
        {
            randomCustomShapes = status;
            customShapeTimer = Time.time;
        }

        /// <summary>
        /// Sets the flag on every entry whose shapeName matches; no match changes nothing. An
        /// overridden shape rises whatever shape is selected.
        /// </summary>
        public void SetCustomShapeOverride(string shapeName, bool overrideOn)
        {
            for (int i = 0; i < customShapes.Length; ++i)
            {
                if (customShapes[i].shapeName == shapeName)
                    customShapes[i].overrideOn = overrideOn;
            }
        }

        /// <summary>
        /// Starts one timed coroutine per matching entry; with two entries sharing a name, two
        /// coroutines run and both set and clear the same flag.
        /// </summary>
        public void SetCustomShapeOverride(string shapeName, float duration)
        {
            for (int i = 0; i < customShapes.Length; ++i)
            {
                if (customShapes[i].shapeName == shapeName)
                    StartCoroutine(SetCustomShapeOverrideDuration(shapeName, duration));
            }
        }

        /// <summary>
        /// Clears the override when its own wait ends, even if another timed override on the same
        /// name is still running.
        /// </summary>
        private IEnumerator SetCustomShapeOverrideDuration(string shapeName, float duration)
        {
            SetCustomShapeOverride(shapeName, true);
            yield return new WaitForSeconds(duration);
            SetCustomShapeOverride(shapeName, false);
        }

        /// <summary>
        /// Takes effect on the next Update, since the custom shape ramps read blendSpeed every
        /// frame.
        /// </summary>
        public void SetCustomShapeBlendSpeed(string shapeName, float blend)
        {
            for (int i = 0; i < customShapes.Length; ++i)
            {
                if (customShapes[i].shapeName == shapeName)
                    customShapes[i].blendSpeed = blend;
            }
        }

        /// <summary>
        /// Takes effect on the next Update; the ramp target and the isOn check both read
        /// rangeOfMotion every frame.
        /// </summary>
        public void SetCustomShapeRangeOfMotion(string shapeName, float range)
        {
            for (int i = 0; i < customShapes.Length; ++i)
            {
                if (customShapes[i].shapeName == shapeName)
                    customShapes[i].rangeOfMotion = range;
            }
        }

        /// <summary>
        /// Selects a dynamicCustomShapes entry with a full scan, so the last matching entry wins.
        /// Null or empty selects the "None" entry; an unknown name leaves the selection unchanged.
        /// </summary>
        public void SetCustomShape(string shapeName)
        {
            for (int i = 0; i < dynamicCustomShapes.Length; ++i)
            {
                if (dynamicCustomShapes[i] == shapeName)
                    selectedCustomShape = i;

                if(shapeName == null || shapeName == "")
                {
                    if (dynamicCustomShapes[i] == "None")
                        selectedCustomShape = i;
                }
            }
        }

        /// <summary>
        /// Selects the shape for the given seconds, then selects "None" through
        /// SetCustomShape(null), even if another selection was made in between.
        /// </summary>
        public void SetCustomShape(string shapeName, float duration)
        {
            StartCoroutine(SetCustomShapeDuration(shapeName, duration));
        }
        private IEnumerator SetCustomShapeDuration(string shapeName, float duration)
        {
            SetCustomShape(shapeName);
            yield return new WaitForSeconds(duration);
            SetCustomShape(null);
        }
        #endregion

        #region InspectorGUI Support
        /// <summary>
        /// Foldout state for an inspector; not read anywhere in this class.
        /// </summary>
        public bool showEyeShapes = true;
        public bool showTracking = true;
        public bool showEyeProps = true;
        public bool showCustom = true;
        public bool showBroadcast = true;
        public bool showBroadcastCS = true;
        /// <summary>
        /// Message logged by ReportWarnings, prefixed with scriptName.
        /// </summary>
        public string inspectorErrorTxt = "";
        private string scriptName = "RandomEyes3D";
        #endregion
    }
}
