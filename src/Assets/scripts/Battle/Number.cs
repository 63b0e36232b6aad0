/*
 * Shows an integer as one or two digit sprites placed between a head sprite and a tail sprite,
 * moving all of them so the group stays centred. Values of 100 or more are shown as 99.
 */
using UnityEngine;

public class Number : MonoBehaviour {
	public exSprite head;
	public exSprite tail;
	
	public exSprite number1;
	public exSprite number2;

	/// <summary>
	/// Entry i is the atlas sprite name for digit i, so a digit value can be used directly as the
	/// index.
	/// </summary>
	private string[] numberFile = new string[] { "q0", "q1", "q2", "q3", "q4", "q5", "q6", "q7", "q8", "q9" };

	public void SetNumber(int num)
	{
		// One digit sits at x 0 with head and tail at ±80, and the second digit slot is turned
		// off.
		if (num < 10) {
			head.gameObject.transform.localPosition = new Vector3(-80, 0, -10);
			tail.gameObject.transform.localPosition = new Vector3(80, 0, -10);
			Utils.DeactivateChildren(number1.gameObject, true);
			number1.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[num]), false);
			number1.gameObject.transform.localPosition = new Vector3(0, 0, -10);
			number1.Commit();
			Utils.DeactivateChildren(number2.gameObject, false);
		} else {
			// For example, 150 is shown as "99".
			if(num >= 100) {
				num = 99;
			}
			
			head.gameObject.transform.localPosition = new Vector3(-120, 0, -10);
			tail.gameObject.transform.localPosition = new Vector3(120, 0, -10);
			Utils.DeactivateChildren(number1.gameObject, true);
			// For 47, number1 on the right (x 40) shows 47 % 10 = 7 and number2 on the left (x
			// −40) shows 47 / 10 = 4. Head and tail move out to ±120 to make room for the second
			// digit.
			number1.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[num % 10]), false);
			number1.gameObject.transform.localPosition = new Vector3(40, 0, -10);
			number1.Commit();
			Utils.DeactivateChildren(number2.gameObject, true);
			number2.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[num / 10]), false);
			number2.gameObject.transform.localPosition = new Vector3(-40, 0, -10);
			number2.Commit();
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
