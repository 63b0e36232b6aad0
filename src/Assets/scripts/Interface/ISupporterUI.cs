/*
 * Declares enabling or disabling the supporter UI's buttons with one flag.
 */
using UnityEngine;

public interface ISupporterUI {

    void SetButtonEnabled( bool isEnable );
}
