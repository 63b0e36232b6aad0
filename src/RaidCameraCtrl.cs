/*
 * Declares an empty RaidCameraCtrl class with no fields or behavior.
 */
using UnityEngine;

public class RaidCameraCtrl {
}
