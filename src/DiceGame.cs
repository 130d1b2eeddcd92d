/*
 * A dice minigame that grants a daily reward. The player throws every die, may hold some by
 * tapping their buttons, and rethrows the free ones once. A reward is then chosen from the total
 * of all dice. The methods share three pieces of state: `result` records which dice are held,
 * `roll` blocks a new throw while dice settle, and `stage` stays 1 until the second throw. `Claim`
 * writes the reward into `DailyReward` and saves it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;


[Serializable]
public class DiceGame : MonoBehaviour
{
		/// <summary>
		/// Index 0 to 4 pay for total bands 4–5, 6–7, 8–9, 10 and 11, both in `Claim` and in the
		/// reward list text.
		/// </summary>
		private int[] goldRewards_normal = new int[]{250, 100, 150, 200, 300};
		private int[] goldRewards_Underground_AppsClub = new int[]{600, 250, 400, 500, 800};
		private int[] goldRewards;
		
		private string tRewardList;
	
		public Dice[] dice;
		public GameObject[] button;
		public TextMesh text;
		public TextMesh rewardList;
		public GameObject buttonThrow;
		public GameObject buttonThrow2;
		public GameObject buttonClaim;
		public GameObject buttonClose;
		
		private int[] result;
		private float time;
	
		private bool roll = false;
		private int stage = 1;

		public DiceGame ()
		{
				// The table is chosen once here, so the displayed list and `Claim` always use the
				// same amounts.
				goldRewards = Platform.amazonUnderground || Platform.androidAppsClub ? goldRewards_Underground_AppsClub : goldRewards_normal;
				tRewardList = 
("   2   =    2x\n" +
"   3   =    1x\n" +
" 4 5  =  " + goldRewards[0] + "\n" +
" 6 7  =  " + goldRewards[1] + "\n" +
" 8 9  =  " + goldRewards[2] + "\n" +
" 10   =  " + goldRewards[3] + "\n" +
" 11   =  " + goldRewards[4] + "\n" +
" 12   =  1x"
);
		}
	
		// Use this for initialization
		void Start () 
		{
				rewardList.text = tRewardList;
				ResetGame ();
		}

		void ResetGame ()
		{
				stage = 1;
				// Each die has one slot. 0 means the die is free, and a positive value is the face
				// stored when it was held.
				result = new int[dice.Length];
				for(var i = 0; i < result.Length; i++)
						result[i] = 0;
				for(var i = 0; i < button.Length; i++)
						button[i].SetActive(false);
				buttonThrow.SetActive(true);
				buttonThrow2.SetActive (false);
				buttonClaim.SetActive (false);
				buttonClose.SetActive (false);
				text.text = Trl.Get("tRewardWelcome");
				text.gameObject.SendMessage ("TextChanged");
		}

		void ThrowActiveDices ()
		{
				// Held dice are hidden and keep a white button. Free dice are thrown and their
				// buttons stay hidden until the dice settle.
				for (int i = 0; i < result.Length; i++) {
						if (result [i] > 0) {
								dice [i].gameObject.SetActive (false);
								button [i].renderer.material.SetColor ("_Color", new Color (1, 1, 1, 1));
						} else {
								dice [i].Throw ();
								button [i].SetActive (false);
						}
				}
		}

		IEnumerator Throw ()
		{
				// Stops a second coroutine from starting while the dice are still moving.
				if (roll)
						yield break;

				buttonThrow.SetActive (false);
				text.text = Trl.Get("tRolling");
				text.gameObject.SendMessage ("TextChanged");

				ThrowActiveDices ();
				roll = true;

				yield return new WaitForSeconds (1);

				bool ok = false;
				int count = 0;
				// Polls every 0.5 s until every die is ready. On each fourth failed check, about
				// every 2 s, all dice are shaken and the counter restarts.
				while (!ok) {
						ok = true;
						foreach (var d in dice)
								if (!d.IsReady ())
										ok = false;

						if (!ok) {
								count++;
								if (count > 3) {
										Shake ();
										count = 0;
								}
								yield return new WaitForSeconds (0.5f);
						}
				}

				roll = false;

				for (int i = 0; i < dice.Length; i++) {
						button [i].SetActive (true);

						button [i].renderer.material.SetColor ("_Color", new Color (1, 1, 1, 1));
						// Shifts the button texture by one eighth per face value. For example,
						// face 3 gives an x offset of 0.375, with y fixed at 0.5.
						button [i].renderer.material.SetTextureOffset ("_MainTex", new Vector2 (1f / 8f * dice [i].Result (), 1f / 2f));
				}

				text.text = Trl.Get("tRewardStage2");
				text.gameObject.SendMessage ("TextChanged");

				buttonThrow2.SetActive (true);
		}

		IEnumerator Throw2 ()
		{
				if (roll)
						yield break;

				// Setting stage 2 before throwing makes `HoldDice` ignore taps from now on.
				stage = 2;

				buttonThrow2.SetActive (false);

				text.text = Trl.Get("tRolling");

				ThrowActiveDices ();
				roll = true;

				yield return new WaitForSeconds (1);

				bool ok = false;
				int count = 0;
				while (!ok) {
						ok = true;
						foreach (var d in dice)
								if (!d.IsReady ())
										ok = false;

						if (!ok) {
								count++;
								if (count > 3) {
										Shake ();
										count = 0;
								}
								yield return new WaitForSeconds (0.5f);
						}
				}

				for (int i = 0; i < dice.Length; i++) {
						button [i].SetActive (true);

						button [i].renderer.material.SetColor ("_Color", new Color (1, 1, 1, 1));
						button [i].renderer.material.SetTextureOffset ("_MainTex", new Vector2 (1f / 8f * dice [i].Result (), 1f / 2f));
				}

				roll = false;
			
				text.text = Trl.Get("tClaimRewardInfo");
				text.gameObject.SendMessage ("TextChanged");
				buttonClaim.SetActive (true);
		}

		void Claim ()
		{
				buttonClaim.SetActive (false);
				buttonClose.SetActive (true);
				// Sums `Result()` over every die, held ones included.
				int total = 0;
			
				foreach (Dice die in dice)
						total += die.Result ();
			
				text.text = Trl.Get("tRewardReceived") + " ";
				
				// Cleared so the gold text below reports only this claim. Repair kit and skill
				// point rewards are not reset here.
				DailyReward.rewardGold = 0;
				
				// For example, a total of 7 pays `goldRewards[1]`, which is 100 with the normal
				// table or 250 with the other one. Totals outside 2–12 fall to `default` and pay
				// nothing.
				switch (total) {
				case 2:
						text.text += Trl.Get("tTwoRepairKits");
						DailyReward.rewardRepairKit = 2;
						break;
				case 3:
						text.text += Trl.Get("tOneRepairKit");
						DailyReward.rewardRepairKit = 1;
						break;
				case 12:
						text.text += Trl.Get("tOneSkillPoint");
						DailyReward.rewardSkillPoint = 1;
						break;
				case 4:
				case 5:
						DailyReward.rewardGold = goldRewards [0];
						break;
				case 6:
				case 7:
						DailyReward.rewardGold = goldRewards [1];
						break;
				case 8:
				case 9:
						DailyReward.rewardGold = goldRewards [2];
						break;
				case 10:
						DailyReward.rewardGold = goldRewards [3];
						break;
				case 11:
						DailyReward.rewardGold = goldRewards [4];
						break;
				default:
						break;
				}
			
				if (DailyReward.rewardGold > 0)
						text.text += DailyReward.rewardGold + " " + Trl.Get("tcoins");
			
				text.gameObject.SendMessage ("TextChanged");
				// Saved only after the reward fields are set.
				DailyReward.Save ();
		}

		void Shake ()
		{
				foreach (var d in dice)
						d.Shake ();
		}

		void HoldDice (int i)
		{
				// Holding works only before the second throw starts.
				if (stage > 1)
						return;

				// A tap toggles the die. A held die is released and its button goes back to white.
				// A free die is held with its current face and its button is tinted green.
				if (result [i] > 0) {
						result [i] = 0;

						button [i].renderer.material.SetColor ("_Color", new Color (1, 1, 1, 1));
				} else {
						result [i] = dice [i].Result ();

						button [i].renderer.material.SetColor ("_Color", new Color (0.5f, 1, 0.5f, 1));

				}
				int held = 0;
			
				foreach (int value in result) {
						if (value > 0)
								held++;
				}
			
				// While any die is free, a rethrow is offered. Once all are held, a rethrow would
				// change nothing, so claiming is offered instead.
				if (held < result.Length) {
						text.text = Trl.Get("tRewardStage2");
						text.gameObject.SendMessage ("TextChanged");
						buttonThrow2.SetActive (true);
						buttonClaim.SetActive (false);
				} else {
						text.text = Trl.Get("tClaimRewardInfo");
						text.gameObject.SendMessage ("TextChanged");
						buttonThrow2.SetActive (false);
						buttonClaim.SetActive (true);
				}
		}

		// Update is called once per frame
		void Update () 
		{

		}

}
