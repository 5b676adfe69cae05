/*
 * Lists four activation states, two of them transitional.
 */
using UnityEngine;

public enum eActiveStates { Activating, Activated, Deactivating, Deactivated }
