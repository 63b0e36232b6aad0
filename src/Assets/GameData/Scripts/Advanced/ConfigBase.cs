/*
 * Abstract base whose subclasses must supply initialization, item-change and close-button
 * handling.
 */
using UnityEngine;

public abstract class ConfigBase : EL_Singleton<ConfigBase> {

	public abstract void Init();

	public abstract void ButtonItemChange();	
	public abstract void OnButtonPressed_Close( EX2D_Button button );

}
