/*
 * Animates 2D sprite eyes and eyelids on a character. Start records each eye's home position,
 * creates one child marker object per eye at that spot and finds the largest eye. Update then
 * either clamps each eye toward a look target or blends it toward one of nine fixed offsets,
 * chosen at random intervals or set through Look. Blinks show every eyelid sprite for a short time
 * from a coroutine, started on a randomized timer or through Blink. Update and the public setters
 * share two absolute-time deadlines, blinkTimer and randomTimer; the setters reset them to the
 * current time so the next frame acts at once, and with broadcasting on, look changes and blinks
 * are reported to receiver objects through Unity messages.
 */
using System.Collections;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	/// <summary>
	/// Lists the component in the editor's Add Component menu under the given path.
	/// </summary>
	[AddComponentMenu("Crazy Minnow Studio/RandomEyes2D")]
	public class RandomEyes2D : MonoBehaviour
    {
        #region VARIABLES
        /// <summary>
        /// Set in Start to this component; with several RandomEyes2D objects in a scene it holds
        /// whichever one ran Start last.
        /// </summary>
        public static RandomEyes2D instance = null;   // this instance
        /// <summary>
        /// Start replaces this with the SpriteRenderer on this GameObject when it does not evaluate
        /// as a live Unity object; afterwards only SetOrderInLayer touches it.
        /// </summary>
        public SpriteRenderer character = new SpriteRenderer();       // character/face
        /// <summary>
        /// Every per-eye array below is sized from this in Start, so entries must be assigned
        /// before Start runs and the array must keep its length afterwards; Start and Update use
        /// entries without null checks.
        /// </summary>
        public SpriteRenderer[] eyes = new SpriteRenderer[0];  // eyes
        /// <summary>
        /// Updated by SetOrderInLayer together with the character renderer's sortingOrder.
        /// </summary>
        public int characterLayer = 0;                // character depth/layer (order in layer)
        public int eyeLayer = 1;                      // eye depth/layer (order in layer)

        public int eyeCount = 0;                      // the number of sprites to use as 'eyes'
        /// <summary>
        /// All of these are hidden in Start and enabled together only while a blink coroutine is
        /// waiting.
        /// </summary>
        public SpriteRenderer[] eyeLids = new SpriteRenderer[0];  // eyelids
        public int eyeLidLayer = 2;                    // eyelid depth/layer (order in layer)
        public int eyeLidCount = 0;                    // the number of sprites to use as 'eyeLids'

        /// <summary>
        /// Captured in Start before any movement; directional looks add their offsets to these, and
        /// Forward blends each eye back to its own entry.
        /// </summary>
        private Vector3[] homePositionsLocal;           // characters' eyes home/orginal positions (LOCAL)
        /// <summary>
        /// World-space copy of each eye's starting position, captured in Start.
        /// </summary>
        private Vector3[] homePositions;                // characters' eyes home/orginal positions (WORLD)
        /// <summary>
        /// In target mode each entry holds the clamped world-space offset from the eye's marker to
        /// the target, not a position; Start fills it with the eye's world position, which target
        /// mode overwrites before use.
        /// </summary>
        private Vector3[] trackPositions;               // characters' eyes tracking positions (WORLD)
        /// <summary>
        /// Read by the switch in Update only while no look target is set; overwritten by the random
        /// picker when its deadline passes and by Look.
        /// </summary>
        public RandomEyesLook.Position lookPosition = RandomEyesLook.Position.Forward;    // direction to look
        [Range(0, 50)]
        public float rangeOfMotion = 0.25f;             // how much the eyes will move to the defined direction
        /// <summary>
        /// When true, every eye except the one at largestEyeIndex has its offset and blend speed
        /// scaled by its own scale over the largest eye's scale.
        /// </summary>
        public bool moveProportional = true;            // multiple eyes will move proportional to their scale [current eye scale / largest eye scale]
        /// <summary>
        /// Markers sit at each eye's starting world position and are children of this transform, so
        /// they follow the character and serve as world-space anchors for target tracking.
        /// </summary>
        private GameObject[] randomEyes2DGizmos;        // the eyes' gizmos

        /// <summary>
        /// While set, Update tracks this object instead of using lookPosition; a change, made
        /// directly or through SetLookTarget, restarts both deadlines.
        /// </summary>
        public GameObject lookTarget = null;            // target to look at
        [Range(0, 1)]
        public float targetAffinity = 1;                // percentage chance that an eye will locate the target (1=always, .5=50/50, 0=never) 
        public bool randomEyes = true;                  // look in random directions
        /// <summary>
        /// Upper bound in seconds of each gap between random direction changes; each gap is drawn
        /// between 0.25 and this value and added to randomTimer.
        /// </summary>
        public float maxRandomInterval = 2;             // interval of range (max), used as delta (0.25f) + [interval]
        [Range(0, 100)]
        public float blendSpeed = 10;                   // speed to blend the eyes to the defined positions
        /// <summary>
        /// One target shared by all eyes in the look loop, so at any moment it holds the value
        /// built for the last eye handled, possibly in an earlier frame.
        /// </summary>
        private Vector3 currentLookPos;                 // pos the eyes are looking toward
        /// <summary>
        /// Absolute Time.time deadline for the next random direction change.
        /// </summary>
        private float randomTimer;                      // random eye look direction timing [internal]
        /// <summary>
        /// Last randomly picked direction; it starts as the enum's default value, so the first pick
        /// always differs from that value.
        /// </summary>
        private RandomEyesLook.Position lastPosition;   // the previous position used [internal]

        /// <summary>
        /// Gates every LookStatusChanged call, both from the look switch and from BlinkEyes.
        /// </summary>
        public bool broadcast = false;                              // allow for status broadcasting
        public bool expandBroadcast = false;                        // inspector-only - expands the broadcast options
        public int broadcastReceiversCount = 1;                     // inspector-only - select the number of receivers
        public GameObject[] broadcastReceivers;                     // inspector-only - GameObject to receive the broadcast message
        /// <summary>
        /// Makes LookStatusChanged use BroadcastMessage, which reaches the receiver and all its
        /// children, instead of SendMessage.
        /// </summary>
        public bool propagateToChildren = false;                    // activates the use of BroadcastMessage() so send messages to children as well
        /// <summary>
        /// Armed when a new direction is picked or Look is called; the first eye that reaches its
        /// target while broadcast is on clears it, so each change is reported once.
        /// </summary>
        public bool broadcastNeeded = false;                        // internal - broadcast needed

        public bool expandEyes = true;                // inspector-only - expands the eyes option
        public bool expandEyelids = true;             // inspector-only - expands the eyelids option
        public bool showBroadcast = true;             // inspector-only - shows the broadcast option

        public bool blink = true;                     // whether or not to blink
        /// <summary>
        /// Upper bound of the random gap between automatic blinks; each gap is drawn between 0.25
        /// and this value.
        /// </summary>
        public float maxBlinkInterval = 3;            // interval for the max blink range
        /// <summary>
        /// Seconds the eyelids stay enabled in each automatic blink started from Update.
        /// </summary>
        public float blinkDuration = 0.05f;           // duration to keep the eyelids visible
        /// <summary>
        /// Absolute Time.time deadline for the next automatic blink.
        /// </summary>
        private float blinkTimer;                     // blink timing [internal]

        /// <summary>
        /// Defaults to 0, which matches Start seeding the search with eyes[0].
        /// </summary>
        private int largestEyeIndex;                  // index of the largest eye [internal]
        /// <summary>
        /// Set in Start whenever at least one eye exists; proportional movement divides by its
        /// scale.
        /// </summary>
        private SpriteRenderer largestEye;            // the largest eye [internal]
        /// <summary>
        /// Target seen at the end of the previous Update, compared at the start of the next one to
        /// detect changes written straight to lookTarget.
        /// </summary>
        private GameObject lookTargetPrev;            // look target of the previous frame [internal]
#endregion

        /// <summary>
        /// Separate from UnityEngine.Random; only LookTargetAffinity draws from it.
        /// </summary>
        private System.Random random = new System.Random();     // used for the LookTargetAffinity method
        private string scriptName = "RandomEyes2D";             // used in the logged warning
        /// <summary>
        /// Polled once per second by ReportWarnings, which logs inspectorErrorTxt while this is
        /// true.
        /// </summary>
        public bool inspectorErrors = false;                    // when true, the warning text is logged every second
        public string inspectorErrorTxt = "";                   // warning text logged when 'Inspector Errors' is enabled 
        #region METHODS
        void Start()
        {
            // Assigned before the rest of the setup, so any script reading instance after this
            // Start sees this component.
            instance = this;

            // character setup
            if(!character)
                character = this.GetComponent<SpriteRenderer>();

            // eye setup
            homePositionsLocal = new Vector3[eyes.Length];
            // All three per-eye arrays take eyes.Length, so index i stays in step with eyes[i]
            // throughout Update.
            homePositions = new Vector3[eyes.Length];
            trackPositions = new Vector3[eyes.Length];
            for(int i = 0; i < eyes.Length; i++)
            {
                // Recorded from the pose set up in the scene, so every later offset is relative to
                // that pose.
                homePositionsLocal[i] = eyes[i].transform.localPosition;
                homePositions[i] = eyes[i].transform.position;
                // Holds a world position only until target mode first replaces it with an offset.
                trackPositions[i] = eyes[i].transform.position;
            }
            // eye gizmos
            if(randomEyes2DGizmos == null)
            {
                // Markers are built only while the array is null, so Start never creates a second
                // set for this component.
                randomEyes2DGizmos = new GameObject[eyes.Length];
                for(int i = 0; i < eyes.Length; i++)
                {
                    // The name suffix is the eye index, matching randomEyes2DGizmos[i] to eyes[i].
                    GameObject randomEyes2DGizmo = new GameObject("RandomEyes2D_Eye_Position_" + i);
                    // Adds the marker component by its type name given as a string.
                    randomEyes2DGizmo.AddComponent("RandomEyes2DGizmo");
                    randomEyes2DGizmo.transform.position = eyes[i].transform.position;
                    // Setting parent keeps the world position, so the marker stays on the eye's
                    // start point and from then on moves with this transform.
                    randomEyes2DGizmo.transform.parent = this.transform;
                    randomEyes2DGizmos[i] = randomEyes2DGizmo;
                }
            }
            // eyelid setup
            for(int i = 0; i < eyeLids.Length; i++)
                eyeLids[i].enabled = false;

            // biggest eye
            if(eyes != null)
            {
                // Seeds the search with the first eye; largestEyeIndex already holds 0 from its
                // default.
                if(largestEye == null && eyes.Length > 0)
                    largestEye = eyes[0];

                // Index 0 compares eyes[0] with itself and never replaces it.
                for(int i = 0; i < eyes.Length; i++)
                {
                    if(largestEye != null)
                    {
                        // Only a strictly greater scale magnitude wins, so among equal-size eyes
                        // the earliest keeps its place. Example: magnitudes 1.0, 1.4, 1.4 leave
                        // largestEyeIndex at 1.
                        if(eyes[i].transform.localScale.magnitude > largestEye.transform.localScale.magnitude)
                        {
                            largestEye = eyes[i];
                            // The only place largestEyeIndex is written.
                            largestEyeIndex = i;
                        }
                    }
                }
            }

            // Keeps Update's first frame from treating the starting target as a change.
            lookTargetPrev = lookTarget;

            // Setting both deadlines to the current time makes the first blink and the first
            // random direction happen on the next frame whose Time.time has moved past them.
            blinkTimer = Time.time; // initial blink timer (inspector-driven-1st, then it's randomized)
            randomTimer = Time.time; // initial random timer (inspector-driven-1st, then it's randomized)

            // Starts the once-per-second warning poll, which runs alongside Update.
            StartCoroutine(ReportWarnings());
        }

        /// <summary>
        /// Unity calls this before Start and again on each re-enable; resetting the deadlines keeps
        /// time spent disabled from causing a burst of catch-up blinks or direction changes on
        /// later frames.
        /// </summary>
        void OnEnable()
        {
            blinkTimer = Time.time; // initial blink timer (inspector-driven-1st, then it's randomized)
            randomTimer = Time.time; // initial random timer (inspector-driven-1st, then it's randomized)
        }

        // update eye motions
        void Update()
        {
            // Catches target changes made directly to the public field. Restarting both deadlines
            // gives an immediate blink, and once the target is cleared, an immediate random pick.
            if(lookTargetPrev != lookTarget)
            {
                blinkTimer = Time.time;     // reset the blink timer
                randomTimer = Time.time;    // reset the random eye timer
            }

            //////////// BLINK ////////////
            // blink routine
            if(blink == true && Time.time > blinkTimer)
            {
                // The gap is added to the old deadline rather than to Time.time. Example: deadline
                // 10.0 and a draw of 1.3 set the next blink for 11.3.
                blinkTimer += Random.Range(.25f, maxBlinkInterval);   // minimum eye blink interval is 0.25
                // Each blink is its own coroutine; when one starts before an earlier one ends, the
                // earlier one still hides the eyelids at its own end time.
                StartCoroutine(BlinkEyes(blinkDuration));
            }

            //////////// LOOK ////////////
            // look at a defined target
            if(lookTarget){
                // Target mode places each eye directly every frame, with no blending, and ignores
                // lookPosition and the random deadline.
                for(int i = 0; i < eyes.Length; i++)
                {
                    // The proportional limit applies only to eyes strictly smaller than the
                    // largest; an eye of equal size falls through to the full rangeOfMotion below.
                    if(i != largestEyeIndex && moveProportional)
                    {
                        if(largestEye.transform.localScale.magnitude > eyes[i].transform.localScale.magnitude)
                        {
                            // The offset is measured from the eye's marker, not from its current
                            // position, so the eye never strays further than the limit from its
                            // home.
                            trackPositions[i] = lookTarget.transform.position - randomEyes2DGizmos[i].transform.position;
                            // The limit scales by the x-scale ratio. Example: x scale 0.5 against
                            // the largest eye's 1.0 with rangeOfMotion 0.25 gives 0.125, so a
                            // target 3 units away still moves the eye only 0.125.
                            trackPositions[i] = Vector3.ClampMagnitude(trackPositions[i], ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion));
                            eyes[i].transform.position = randomEyes2DGizmos[i].transform.position + trackPositions[i];
                            // Skips the full-range placement below for this eye.
                            continue;
                        }
                    }

                    // Full-range path for the largest eye, for eyes as large as it, and for every
                    // eye when moveProportional is off.
                    trackPositions[i] = lookTarget.transform.position - randomEyes2DGizmos[i].transform.position;
                    // ClampMagnitude keeps the direction and shortens only offsets longer than the
                    // limit, so a target nearer than rangeOfMotion is reached exactly.
                    trackPositions[i] = Vector3.ClampMagnitude(trackPositions[i], rangeOfMotion);
                    eyes[i].transform.position = randomEyes2DGizmos[i].transform.position + trackPositions[i];
                }
            }
            // look in a defined/random direction
            else
            {
                // Reached only while there is no look target; with randomEyes false, lookPosition
                // keeps whatever Look or the inspector set.
                if(randomEyes == true && Time.time > randomTimer)
                {
                    // The same accumulating-deadline scheme as the blink timer.
                    randomTimer += Random.Range(.25f, maxRandomInterval);

                    // select a new direction
                    lookPosition = (RandomEyesLook.Position) Random.Range(0, 9);    // 0-UpRig, 1-Up, 2-UpLeft, 3-Right, 4-Forward, 5-Left, 6-DownRight, 7-Down, 8-DownLeft
                    // Re-rolls until the pick differs from the last one, so every expired deadline
                    // changes direction.
                    while(lastPosition == lookPosition)
                        lookPosition = (RandomEyesLook.Position) Random.Range(0, 9);   // select another position til it's diff than last
                    lastPosition = lookPosition;    // store away the last position

                    // Arms a single status message, sent once an eye arrives.
                    broadcastNeeded = true;         // broacast only when a change is needed and made
                }

                // eye look routine
                switch(lookPosition)
                {
                    // Right-hand directions subtract the offset from local x and left-hand ones
                    // add it; up adds to local y and down subtracts. No case handles Blink, so if
                    // lookPosition held it no eye would move.
                    case RandomEyesLook.Position.UpRight:
                        #region Up-Right - (0)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            // Compares with the shared currentLookPos, which may belong to another
                            // eye or an earlier frame; whenever they differ, the target is rebuilt
                            // from this eye's own home position before the step.
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Proportional offsets use the x-scale ratio for x and the
                                    // y-scale ratio for y. Example: scales 0.5 against 1.0 with
                                    // rangeOfMotion 0.25 give home x − 0.125 and home y + 0.125.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),           // x
                                                    homePositionsLocal[i].y + ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),           // y
                                                    homePositionsLocal[i].z);                                                                                                                   // z
                                    // MoveTowards never overshoots; the step per frame is
                                    // deltaTime times blendSpeed scaled by the x ratio. Example:
                                    // blendSpeed 10, ratio 0.5 and deltaTime 0.02 give a 0.1 step.
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - this.rangeOfMotion,                     // x
                                                                 homePositionsLocal[i].y + this.rangeOfMotion,                     // y
                                                                 homePositionsLocal[i].z);                                         // z
                                    // Example: blendSpeed 10 at deltaTime 0.02 moves 0.2 per
                                    // frame, so the diagonal offset of about 0.354 for
                                    // rangeOfMotion 0.25 is reached on the second frame.
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass up-right position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                // Sent once per direction change, because broadcastNeeded is
                                // cleared right after, so later eyes reaching their targets send
                                // nothing; Unity's Vector3 equality is approximate, so arrival
                                // counts once the eye is within a tiny distance.
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.UpRight;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                // Every receiver gets this component, the direction, blendSpeed
                                // and rangeOfMotion in one status object.
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.Up:
                        #region Up - (1)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Up shifts only local y, yet the blend speed for proportional
                                    // eyes still uses the x-scale ratio.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x,                                                                                // x
                                                                 homePositionsLocal[i].y + ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),           // y
                                                                 homePositionsLocal[i].z);                                                                                               // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x,                      // x
                                                                 homePositionsLocal[i].y + this.rangeOfMotion, // y
                                                                 homePositionsLocal[i].z);                     // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass up position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.Up;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.UpLeft:
                        #region Up-Left - (2)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Both axes add the offset, the mirror of UpRight on x.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),          // x
                                                                 homePositionsLocal[i].y + ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),          // y
                                                                 homePositionsLocal[i].z);                                                                                              // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + this.rangeOfMotion,        // x
                                                                 homePositionsLocal[i].y + this.rangeOfMotion,        // y
                                                                 homePositionsLocal[i].z);                            // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass up-left position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.UpLeft;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.Right:
                        #region Right - (3)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Only local x moves, by the same amount UpRight uses on x,
                                    // with y left at home.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),           // x
                                                                    homePositionsLocal[i].y,                                                                                   // y
                                                                    homePositionsLocal[i].z);                                                                                  // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - this.rangeOfMotion,       // x
                                                                 homePositionsLocal[i].y,                            // y
                                                                 homePositionsLocal[i].z);                           // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass right position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.Right;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.Forward:
                        #region Forward - (4)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            // Checks against this eye's own home position, so unlike the other
                            // cases the test never depends on another eye's target.
                            if(eyes[i].transform.localPosition != homePositionsLocal[i])
                            { 
                                // Forward never touches currentLookPos; each eye blends straight
                                // back to its recorded local home.
                                if(i != largestEyeIndex && moveProportional)
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, homePositionsLocal[i], Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                else
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, homePositionsLocal[i], Time.deltaTime * this.blendSpeed);
                            }

                            // pass forward position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == homePositionsLocal[i])
                            {
                                // Fires as soon as any eye sits at home while the flag is armed,
                                // which includes an eye that never left it.
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.Forward;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.Left:
                        #region Left - (5)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Adds the offset to local x and leaves y at home.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),            // x
                                                                 homePositionsLocal[i].y,                                                                                   // y
                                                                 homePositionsLocal[i].z);                                                                                  // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + this.rangeOfMotion,       // x
                                                                 homePositionsLocal[i].y,                            // y
                                                                 homePositionsLocal[i].z);                           // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass left position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.Left;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.DownRight:
                        #region Down-Right - (6)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Both axes subtract the offset.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),           // x
                                                                 homePositionsLocal[i].y - ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),          // y
                                                                 homePositionsLocal[i].z);                                                                                              // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x - this.rangeOfMotion,        // x
                                                                 homePositionsLocal[i].y - this.rangeOfMotion,        // y
                                                                 homePositionsLocal[i].z);                            // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass down-right position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.DownRight;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.Down:
                        #region Down - (7)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // Lowers only y; proportional eyes still blend at the x-scale
                                    // ratio.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x,                                                                                // x
                                                                 homePositionsLocal[i].y - ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),           // y
                                                                 homePositionsLocal[i].z);                                                                                              // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x,
                                                                 homePositionsLocal[i].y - this.rangeOfMotion,
                                                                 homePositionsLocal[i].z);
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass down position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.Down;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                    case RandomEyesLook.Position.DownLeft:
                        #region Down-Left - (8)
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            if(eyes[i].transform.localPosition != currentLookPos)
                            {
                                if(i != largestEyeIndex && moveProportional)
                                {
                                    // x adds the offset and y subtracts it.
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, rangeOfMotion),           // x
                                                                 homePositionsLocal[i].y - ProportionalMovement(eyes[i].transform.localScale.y, largestEye.transform.localScale.y, rangeOfMotion),          // y
                                                                 homePositionsLocal[i].z);                                                                                              // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * ProportionalMovement(eyes[i].transform.localScale.x, largestEye.transform.localScale.x, blendSpeed));
                                }
                                else
                                {
                                    currentLookPos = new Vector3(homePositionsLocal[i].x + this.rangeOfMotion,        // x
                                                                 homePositionsLocal[i].y - this.rangeOfMotion,        // y
                                                                 homePositionsLocal[i].z);                            // z
                                    eyes[i].transform.localPosition = Vector3.MoveTowards(eyes[i].transform.localPosition, currentLookPos, Time.deltaTime * this.blendSpeed);
                                }
                            }

                            // pass down-left position off to any listening receivers
                            if(broadcast == true && broadcastNeeded == true && eyes[i].transform.localPosition == currentLookPos)
                            {
                                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                                randomEyesStatus.instance = this;
                                randomEyesStatus.lookPosition = RandomEyesLook.Position.DownLeft;
                                randomEyesStatus.blendSpeed = blendSpeed;
                                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                                LookStatusChanged(randomEyesStatus);
                                broadcastNeeded = false;
                            }
                        }
                        #endregion
                        break;
                }
            }

            // internals
            lookTargetPrev = lookTarget;
        }

        // calc values for different eye scales
        float ProportionalMovement(float currentEyeScale, float largestEyeScale, float amount)
        {
            // Returns amount scaled by the ratio of the two scales; the multiply and divide by 100
            // leave the value unchanged apart from float rounding. Example: current 0.6, largest
            // 1.2 and amount 10 give 5. A largestEyeScale of 0 yields an infinite or NaN result in
            // float math.
            return (currentEyeScale / largestEyeScale) * 100f / 100f * amount;
        }
#endregion
#region COROUTINES
        // check for inspector errors
        IEnumerator ReportWarnings()
        {
            // Has no exit of its own; it ends only when Unity stops this component's coroutines.
            while(true)
            {
                // Reads both fields anew on each pass, so inspector edits show up within a second.
                if(inspectorErrors)
                    Debug.LogWarning(scriptName + " - " + inspectorErrorTxt);

                // WaitForSeconds uses scaled time, so a Time.timeScale of 0 pauses the polling.
                yield return new WaitForSeconds(1f);
            }
        }
        // blink coroutine
        IEnumerator BlinkEyes(float duration)
        {
            // turn eyelids on, wait delay duration, turn the eyelids off
            for(int i = 0; i < eyeLids.Length; i++)
                eyeLids[i].enabled = true;
            // Scaled-time wait; the eyelids stay enabled for duration seconds of game time.
            yield return new WaitForSeconds(duration);
            // The Blink status goes out after the wait, while the eyelids still show, and does not
            // depend on broadcastNeeded.
            if(broadcast == true)
            {
                RandomEyesLookStatus randomEyesStatus = new RandomEyesLookStatus();
                randomEyesStatus.instance = this;
// Blink is a position value kept for this message; Look ignores it.
randomEyesStatus.lookPosition = RandomEyesLook.Position.Blink;
                randomEyesStatus.blendSpeed = blendSpeed;
                randomEyesStatus.rangeOfMotion = rangeOfMotion;
                LookStatusChanged(randomEyesStatus);
            }
            // Hides every eyelid even when another blink coroutine is still in its wait.
            for(int i = 0; i < eyeLids.Length; i++)
                eyeLids[i].enabled = false;
        }
#endregion

#region HELPERS
        // target affinity control
        bool LookTargetAffinity()
        {
            // eye affinity
            if(random.NextDouble() < targetAffinity)
                return true;

            // NextDouble returns a value in [0, 1), so an affinity of 1 always gives true, 0 never
            // does, and 0.5 gives true about half the time.
            return false;
        }
        
        // broadcast any state changes in the RandomEyesStatus
        void LookStatusChanged(RandomEyesLookStatus randomEyesStatus)
        {
            // An empty receiver list sends nothing, even with broadcast on.
            if(broadcastReceivers.Length > 0)
            {
                // BroadcastMessage calls the handler on each receiver and on all its descendants;
                // SendMessage only reaches components on the receiver itself.
                if(propagateToChildren)
                {
                    // DontRequireReceiver lets receivers without a RandomEyes_OnLookStatusChanged
                    // method be passed over without an error.
                    for(int i = 0; i < broadcastReceivers.Length; i++)
                        broadcastReceivers[i].BroadcastMessage("RandomEyes_OnLookStatusChanged", randomEyesStatus, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    for(int i = 0; i < broadcastReceivers.Length; i++)
                        broadcastReceivers[i].SendMessage("RandomEyes_OnLookStatusChanged", randomEyesStatus, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
#endregion
#region PUBLIC METHODS
        /* LOOK
         * Sets the state for the characters to look at a specific direction.
         */
        public void Look(RandomEyesLook.Position position)
        {
            // A set lookTarget still takes precedence, and while randomEyes is on the next expired
            // random deadline replaces this direction.
            if(position != RandomEyesLook.Position.Blink)       // scripted call; ignore animator call
            {
                lookPosition = position;
                // Arms one status message, sent when an eye reaches the new target.
                broadcastNeeded = true;
            }
        }

        /* BLINK
         * Blinks the eyes for the given duration.
         */
        public void Blink(float duration)
        {
            // Starts a blink at once, whatever the blink flag or blinkTimer say; automatic blinks
            // keep their own schedule.
            StartCoroutine(BlinkEyes(duration));
        }

        /* SetOrderInLayer
         * Sets the order in layer for the given item (Character, Eyes or EyeLids).
         */
        public void SetOrderInLayer(SpriteRend item, int order)
        {
            // Each case stores the order in its layer field and writes sortingOrder to the
            // renderers that exist.
            switch(item)
            {
                case SpriteRend.Character:
                    characterLayer = order;
                    // Unity's object truthiness skips a missing or destroyed renderer.
                    if(character)
                        character.sortingOrder = order;
                    break;
                case SpriteRend.Eyes:
                    if(eyes.Length > 0)
                    {
                        for(int i = 0; i < eyes.Length; i++)
                        {
                            // eyeLayer is set inside the loop, so with an empty eyes array it
                            // keeps its previous value.
                            eyeLayer = order;
                            if(eyes[i] != null)
                            {
                                // GetComponent fetches a SpriteRenderer from the eye's GameObject,
                                // so the first one found there is the one changed.
                                SpriteRenderer spriteRenderEyes = eyes[i].GetComponent<SpriteRenderer>();
                                if(spriteRenderEyes)
                                    spriteRenderEyes.sortingOrder = order;
                            }
                        }
                    }
                    break;
                case SpriteRend.EyeLids:
                    for(int i = 0; i < eyeLids.Length; i++)
                    {
                        // As with eyeLayer, this changes only when at least one eyelid exists.
                        eyeLidLayer = order;
                        if(eyeLids[i] != null)
                        {
                            SpriteRenderer spriteRenderLids = eyeLids[i].GetComponent<SpriteRenderer>();
                            if(spriteRenderLids)
                                spriteRenderLids.sortingOrder = order;
                        }
                    }
                    break;
            }
        }

        /* SetLookTarget
         * Sets or clears the object to look at.
         */
        public void SetLookTarget(GameObject obj)
        {
            // Passing null while no target is set does nothing and leaves the timers running; any
            // other call restarts both deadlines so the change shows on the next frame.
            if(obj != null || lookTarget != null)
            {
                blinkTimer = Time.time;     // reset the blink timer
                randomTimer = Time.time;    // reset the random eye timer
                lookTarget = obj;
            }
        }

        /* SetRandomEyes
         * Turns random eye movement on or off.
         */
        public void SetRandomEyes(bool status)
        {
            // Both deadlines restart even when status matches the current value.
            randomEyes = status;
            blinkTimer = Time.time;     // reset the blink timer
            randomTimer = Time.time;    // reset the random eye timer
        }

        /* SetBlink
         * Turns blinking on or off.
         */
        public void SetBlink(bool status)
        {
            // Only the blink deadline restarts, so turning blinking on blinks on the next frame.
            blink = status;
            blinkTimer = Time.time;     // reset the blink timer
        }
#endregion

        // sprite items whose order in layer can be set
        public enum SpriteRend
        {
            /// <summary>
            /// Explicit values fix each member's integer, which SetOrderInLayer switches on.
            /// </summary>
            Character = 0,
            Eyes = 1,
            EyeLids = 2
        }
    }
}
