/*
 * Runs the attack-base mission. Start clears friends and launches Idle, which checks once per
 * second for a visible in-game UI with no enemy ships left. When that holds, it records the
 * victory and re-enables the map. At task 10 or below, a Tutorial coroutine walks through four
 * steps, each polled every half second, then cycles tips.
 */
using UnityEngine;
using System.Collections;

public class Mission_AttackBase : MonoBehaviour
{
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		Party.ResetFriends();
		StartCoroutine_Auto(Idle());
	}

	public virtual IEnumerator Idle()
	{
		yield return new WaitForSeconds(0.4f);
		// Tutorial is started by name so that Idle can stop it by name when the victory comes at
		// task 10.
		if(Player.task <= 10) StartCoroutine("Tutorial");

		while(true)
		{
			yield return new WaitForSeconds(1);

			if(IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player))
			{
				Message.Hide();
				if(Player.task == 10)  StopCoroutine("Tutorial");
				Player.Victory();
				Mission_UI.Victory();
				Mission_UI.EnableMap();

				yield break ;
			}
		}
	}

	public virtual IEnumerator Tutorial()
	{

		MUI_data.Set(eCheck.autofire, false);
		string text = Trl.Get("tTutorialAttack1");

		bool loop = true;
		// subTask holds the current step number, 1 to 4, and returns to 0 after the fourth step.
		Player.subTask = 1;
		while(loop)
		{
			Message.Show(text);         
			// Step 1 ends once the ship's speed rises above 2.
			if(ShipControl.GetShip() && !(ShipControl.GetShip().GetSpeed()<= 2))  loop = false;
			yield return new WaitForSeconds(0.5f);
		}


		text = Trl.Get("tTutorialAttack2");
		Player.subTask = 2;
		loop = true;
		while(loop)
		{
			Message.Show(text);
			if(ShipControl.GetShip() && ShipControl.GetShip().mode == eShipMode.guns)  loop = false;
			yield return new WaitForSeconds(0.5f);
		}


		 text = Trl.Get("tTutorialAttack3");
		 loop = true;
		Player.subTask = 3;
		while(loop)
		{
			Message.Show(text);
			// Step 3 ends when the battery direction equals 1.
			if(ShipControl.GetBatteryDir() == 1)  loop = false;
			yield return new WaitForSeconds(0.5f);
		}



		Player.subTask = 4;
		text = Trl.Get("tTutorialAttack4");
		loop = true;
		// The count in cargo slot 0 is captured before the loop. Step 4 ends once that count falls
		// below its starting value.
		int ballsCount = ShipControl.GetShip().GetCargoCount(0);
		while(loop)
		{
			Message.Show(text);
			if(ballsCount > ShipControl.GetShip().GetCargoCount(0)) loop = false;
			yield return new WaitForSeconds(0.5f);
		}

		Message.Hide();
		Player.subTask = 0;
		yield return new WaitForSeconds(1);



		text = Trl.Get("tTutorialAttack5");
		string  text2 = Trl.Get("tTutorialAttack6");
		string  text3 = Trl.Get("tTutorialAttack7");

		loop = true;
		// This loop has no exit of its own. It runs until the coroutine is stopped or the object
		// is destroyed.
		while(loop)
		{
			Message.Show(text);
			yield return new WaitForSeconds(8);
			Message.Hide();
			yield return new WaitForSeconds(1);

			Message.Show(text2);
			yield return new WaitForSeconds(5);
			Message.Show(text3);
			yield return new WaitForSeconds(5);

			Message.Hide();
			yield return new WaitForSeconds(1);
		}

	}

	public virtual void Main()
	{
	}
}
