/*
 * Debug window (id 7) with hand-placed toggles for the texture, effect and FPS settings stored in
 * PlayersStatus. A change writes 1 or 0 to that setting and then calls
 * PerformanceSettings.ApplyPerformanceSettings. Default Settings deletes all three stored values
 * before applying.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class DebugPerformanceSettings : DebugMenuBase
{
	public DebugPerformanceSettings()
	{
		window_title	= "Performance";
		windowRect		= new Rect(20,20,200,280);
		id				= 7;
	}
	override protected void WindowFunction(int windowID)
	{
		// Rows step down 40 px (30 high plus a 10 gap) from y 30. The FPS label sits at 30, the
		// toggles at 70, 110 and 150, and the buttons at 190 and 230, inside the 280-high window.
		float WIDTH		= 160.0f;
		float HEIGHT	= 30.0f;
		float POSX		= 20.0f;
		float POSY		= 30.0f;
		float STEP		= HEIGHT + 10.0f;

		// FPS
		GUI.Label(new Rect(POSX, POSY, WIDTH, HEIGHT), (1.0f / Time.deltaTime).ToString("0.0") + " fps");
		POSY			+= STEP;
		// Any stored value above 0 counts as on.
		bool preTexture	= (0 < EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_PERTEXTURE()) ? true : false;
		bool curTexture	= GUI.Toggle(new Rect(POSX, POSY, WIDTH, HEIGHT), preTexture, "Texture");
		// Writes and reapplies only when the toggle actually changed, not on every GUI pass.
		if (curTexture != preTexture)
		{
			int val	= (curTexture == true) ? 1 : 0;
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_PERTEXTURE(val);
			PerformanceSettings.ApplyPerformanceSettings();
		}
		POSY			+= STEP;
		bool preEffect	= (0 < EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_PEREFFECT()) ? true : false;
		bool curEffect	= GUI.Toggle(new Rect(POSX, POSY, WIDTH, HEIGHT), preEffect, "Effect");
		if (curEffect != preEffect)
		{
			int val	= (curEffect == true) ? 1 : 0;
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_PEREFFECT(val);
			PerformanceSettings.ApplyPerformanceSettings();
		}
		POSY			+= STEP;
		bool preFPS		= (0 < EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_PERFPS()) ? true : false;
		bool curFPS		= GUI.Toggle(new Rect(POSX, POSY, WIDTH, HEIGHT), preFPS, "FPS");
		if (curFPS != preFPS)
		{
			int val	= (curFPS == true) ? 1 : 0;
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_PERFPS(val);
			PerformanceSettings.ApplyPerformanceSettings();
		}
		POSY			+= STEP;
		if (GUI.Button(new Rect(POSX, POSY, WIDTH, HEIGHT), "Default Settings"))
		{
			EL_Singleton<PlayersStatus>.I.DeleteConfigStatus_PEREFFECT();
			EL_Singleton<PlayersStatus>.I.DeleteConfigStatus_PERTEXTURE();
			EL_Singleton<PlayersStatus>.I.DeleteConfigStatus_PERFPS();
			PerformanceSettings.ApplyPerformanceSettings();
		}
		POSY			+= STEP;
		if (GUI.Button(new Rect(POSX, POSY, WIDTH, HEIGHT), "Exit"))
		{
			UnityEngine.Object.Destroy(this);
		}
		POSY			+= STEP;

		GUI.DragWindow();
	}
}
