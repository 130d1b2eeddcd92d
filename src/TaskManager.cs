/*
 * Runs the tutorial's task chain, tracked by Player.task. Awake stores the instance in the static
 * inst field, which OpenWindow uses, so task changes rely on Awake having run. Update checks the
 * current task's completion condition on a timer, only while not sailing and while the in-game UI
 * is visible. When a condition is met, NextTask or SetTask changes the task, resets subTask and
 * shows the task window. Static flags are raised by the static Solve, Move and Attack methods and
 * read by the matching tasks; two of these methods only count during their own task.
 */
using UnityEngine;
 
[System.Serializable]
public class TaskManager : MonoBehaviour
{

    /// <summary>
    /// Activated on every task change by OpenWindow.
    /// </summary>
    public GameObject[] windowToOpen;
    /// <summary>
    /// Deactivated on every task change by OpenWindow.
    /// </summary>
    public GameObject[] objectToHide;
    /// <summary>
    /// Whole-second time at or after which the throttled task check runs; the cast truncates, for
    /// example 3.7 + 2 gives 5.
    /// </summary>
    private int time; 
    /// <summary>
    /// This class only ever clears it, on each task change and when task 10 falls back to 9.
    /// </summary>
    static public bool windowOpened = false;
    /// <summary>
    /// Set by MoveCargo at any time and read by task 14; nothing here clears it.
    /// </summary>
    static public bool movedCargo = false;
    /// <summary>
    /// Raised by AttackTown only during task 27, and cleared when task 26 completes, so it starts
    /// false for task 27.
    /// </summary>
    static public bool attackTown = false;
    /// <summary>
    /// The most recent instance to run Awake.
    /// </summary>
    static TaskManager inst;
    /// <summary>
    /// Reset in Awake, set by SolveTownsTask regardless of the current task, and read by task 16.
    /// </summary>
    static bool townsSolved;
    /// <summary>
    /// Cleared when task 20 completes and set by SolveAbordage only during task 21, so only a
    /// boarding done during task 21 counts.
    /// </summary>
    static bool abordageDone;

	// Use this for initialization
	public  void  Awake(){
        inst = this;
        // The first throttled check happens about two seconds after Awake.
        time = (int)(Time.time + 2);
        // Only townsSolved is reset here; the other static flags keep their values across new
        // instances.
        townsSolved = false;
	}

    static public void OpenWindow()
    {
        // Uses inst, so it depends on Awake having run first.
        foreach (GameObject ui in inst.windowToOpen)
            ui.SetActive(true);
        foreach (GameObject obj in inst.objectToHide)
            obj.SetActive(false);
    }

    public  void  Update() {

        // Runs every frame, not throttled: it marks the repair subtask as soon as both hull sides
        // and the sails are above 95%.
        if (Player.task == 4)
            if (ShipControl.GetShip())
                if (Mathf.Min(ShipControl.GetShip().HullCondition(true), ShipControl.GetShip().HullCondition(false)) > 0.95f && ShipControl.GetShip().SailCondition() > 0.95f)
                    Player.subTask = 1;

        //Почему-то на 20-й задаче на старте игры пишется,
        //что надо распределить очки в умения, хотя игрок еще их не получил
        //Так что тут имеет смысл проверку, есть-ли эти очки,
        //и только после этого уже показать задачу.
        if (Player.task == 20)
            if (Player.GetSkillPoints() == 0)
                if (Player.area < 200)
                    Player.subTask = 1;


        
        // Task conditions are only checked once the timer has passed, while not sailing, and while
        // the in-game UI is visible.
        if (time <= Time.time && !Player.isSailing && IngameUI.IsVisible())
        {
            // Because of the truncation, at Time.time 10.3 a half-second step gives 10, so the
            // check repeats every frame until 10.5, and after that it waits until 11. A
            // five-second step from 10.3 gives 15.
            if (Player.task > 16)
                time = (int)(Time.time + 5);
            else 
                time = (int)(Time.time + 0.5);

            // Tasks without a case (12, 13, 15, 22, 23, 43, and anything above 49) never advance
            // here; the SetTask jumps in this switch skip over all of these except those above 49.
            switch (Player.task)
            {
                // Отправляйтесь к пристани и купите новый корабль
                case 1:
                    // Task 1 completes on its first check.
                    NextTask();
                    break;

                //купите корабль
                case 2:
                    if (Player.area == 101) NextTask();
                    break;

                //выгрузите груз 
                case 3:
                    // The cargo hold counts as empty when its total weight is below 1.
                    if (ShipControl.GetShip())
                        if (ShipControl.GetShip().manifest.hold.GetTotalWeight() < 1)
                    {
                        //подстраховка, чтобы хватило денег на корабль, если игрок купил что-то не то.
                        if (Player.GetGold() < 60)
                            Player.SetGold(60);

                        // Keep the current ship so its manifest can be removed after the
                        // replacement has been spawned.
                        Ship curSHip = ShipControl.GetShip();
                        Manifest man = Player.AddShip(304);//Шлюп Сайлуса
                        // These changes are made before SpawnNewShip, so the spawned ship uses the
                        // reduced values.
                        man.hull -= 10;
                        man.hullLeft -= 15;
                        Player.SpawnNewShip(man, false);
                        man.activeShip = true;
                        man.myName = Trl.Get("tFirstShipName");
                        // The previous ship is removed only after the new one exists.
                        Player.RemoveShip(curSHip.manifest);
                        Message.Hide(); 
                        NextTask();
                    }
                    break;
                //отремонтируйте корабль
                case 4:
                    // Same condition as the per-frame check above, but here it also generates the
                    // second mission and moves on to task 5.
                    if (ShipControl.GetShip())
                        if (Mathf.Min(ShipControl.GetShip().HullCondition(true), ShipControl.GetShip().HullCondition(false)) > 0.95f && ShipControl.GetShip().SailCondition() > 0.95f)
                    {
                        Player.GenerateSecondMission();
                        NextTask();
                    }
                    break;
                //купите пушки
                case 5:
                    if (Player.area > 200)
                    {
                        NextTask();
                    }
                    break;

                //выйдите в море
                case 6:
                    
                    // Task 6 has no condition, so this code never moves it on.
                    break;
                //доставьте груз
                case 7:

                    if (Player.area == 101)
                    {
                        //храним золото игрока за пределами области в массиве area.users[0].gold, 
                        //после захода в город оно уже хранится в area.playerShips[0].manifest.gold
                        int userGold = Player.GetGold() + ShipControl.GetShip().manifest.hold.GetTotalSellCargoValue();
                        if (userGold < 60)//подстраховка, чтобы хватило денег на корабль, если игрок купил что-то не то.
                            Player.AddGold(60 - userGold);

                        float bonus; 
                        // GetGold is read after the top-up. With 200 gold the value is 50/200 =
                        // 0.25; with 50 gold or less it is 1.
                        if (Player.GetGold() > 50) bonus = (float)50 / Player.GetGold(); else bonus = 1;
                        MUI_data.SetFloat(eSlider.shipyardPriceMul, bonus);
                        // Task 8, so this behaves like NextTask.
                        SetTask(8);
                        Debug.Log(Player.GetGold() + "  had " + userGold + " hmul " + bonus);
                    }
                    break;
                //подготовъте корабль к бою
                case 8:

                    if (IsReadyForBattle())
                    {
                        // Task 9 also keeps setting maxBaseArea to -1 on each check, and task 10
                        // waits for it to become 0.
                        Player.maxBaseArea = -1;
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 9:
                    Player.maxBaseArea = -1;
                    if (Player.area == 0) NextTask();
                    break;
                
                //вернитесь на базу
                case 10:
                    // If the player leaves area 0, the task goes back to 9 without calling
                    // OpenWindow and without resetting subTask.
                    if (Player.area != 0)
                    {
                        Player.task = 9;
                        windowOpened = false;
                    }
                    else if (Player.maxBaseArea == 0)
                        NextTask();
                    break;

                //выйдите в море
                case 11:
                    // Goes to task 14, skipping 12 and 13.
                    if (Player.area == 0 && !Player.attackingEnemyBase)
                        SetTask(14);
                    break;
                //переместите груз на другое судно
                case 14:
                    if (Player.area == 0 && movedCargo == true)
                        SetTask(16);
                    break;

                //выполните задание в 3 городах
                case 16:
                    if (townsSolved)
                    {
                        // An intercept mission is generated before moving on to task 17.
                        Player.GenerateMission(eMission.intercept);
                        NextTask();
                    }
                    break;

                //заработайте 300 монет
                case 17:
                    // The task completes at exactly 300 gold or more.
                    if (Player.GetGold() >= 300) NextTask();
                    break;
                //посмотрите на карту
                case 18:
                    if (Player.maxMap > 0)
                    {
                        Player.GenerateMission(eMission.intercept);
                        NextTask();
                    }
                    break;
                //повысьте уровень
                case 19:
                    if (Player.GetLevel() > 1)
                        if (Player.area < 200)
                        NextTask();
                    break;

                //распределите оставшиеся очки
                case 20:
                    // Clearing abordageDone here means that a boarding done before task 21 does
                    // not count.
                    if (Player.GetSkillPoints() == 0)
                    {
                        if (Player.area < 200)
                        {
                            NextTask();
                            abordageDone = false;
                        }
                    }
                    break;
                //выполните абордаж
                case 21:
                    if (abordageDone)
                    {
                        if (Player.area < 200)
                        {
                            // Goes to task 24, skipping 22 and 23, and then saves.
                            SetTask(24);
                            Player.SaveAfterBoughtPaidSku();
                        }
                    }
                    break;

                //посмотрите на карту
                case 27:
                    // The case order does not matter: task 26 comes before task 27 in the game.
                    if (attackTown)
                    {
                        NextTask();
                    }
                    break;


                //посметрите на карту
                case 26:
                    if (Player.maxMap >= 2)
                    {
                        // attackTown is cleared before task 27 begins, so an attack made earlier
                        // is not counted.
                        attackTown = false;
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 29:
                    if (Player.maxMap >= 3)
                    {
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 31:
                    if (Player.maxMap >= 4)
                    {
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 34:
                    if (Player.maxMap >= 5)
                    {
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 36:
                    if (Player.maxMap >= 6)
                    {
                        NextTask();
                    }
                    break;
                //посмотрите на карту
                case 39:
                    if (Player.maxMap >= 7)
                    {
                        NextTask();
                    }
                    break;


                //атакуйте город
                case 24:
                    // Each capture task waits for maxBaseArea to reach a threshold one higher than
                    // the previous one (24 needs 1, up to 49 which needs 14). The map tasks do the
                    // same with maxMap (26 needs 2, up to 48 which needs 10). Because each is a >=
                    // test, a player who is already past several thresholds still advances only
                    // one task per check.
                    if (Player.maxBaseArea >= 1) NextTask();
                    break;


                //атакуйте другой город
                case 25:
                    if (Player.maxBaseArea >= 2)
                    {
                        NextTask();
                    }
                    break;


                //завладейте торговым постом
                case 28:
                    if (Player.maxBaseArea >= 3)
                    {
                        NextTask();
                    }
                    break;
                //завладейте городом
                case 30:
                    if (Player.maxBaseArea >= 4)
                    {
                        NextTask();
                    }
                    break;

                //capture a merchant base
                case 32:
                    if (Player.maxBaseArea >= 5)
                    {
                        NextTask();
                    }
                    break;

                //захватите барселону (Захват базы)
                case 33:
                    if (Player.maxBaseArea >= 6)
                    {
                        NextTask();
                    }
                    break;
                //захватите город Палач (Захват города)
                case 35:
                    if (Player.maxBaseArea >= 7)
                    {
                        NextTask();
                    }
                    break;

                //захватите порт (Захват города)
                case 37:
                    if (Player.maxBaseArea >= 8)
                    {
                        NextTask();
                    }
                    break;

                //захвати город (Захват города)
                case 38:
                    if (Player.maxBaseArea >= 9)
                    {
                        NextTask();
                    }
                    break;
                //завладейте островом
                case 40:
                    if (Player.maxBaseArea >= 10)
                    {
                        NextTask();
                    }
                    break;

                //завладейте городом
                case 41:
                    if (Player.maxBaseArea >= 11)
                    {
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 42:
                    // Goes to task 44, skipping 43, when the area is strictly between 100 and 200.
                    if ((Player.area > 100 && Player.area < 200))
                    {
                        SetTask(44);
                    }
                    break;

                case 44:
                    if (Player.maxMap >= 8)
                    {
                        NextTask();
                    }
                    break;


                //завладейте торговым постом
                case 45:
                    if (Player.maxBaseArea >= 12)
                    {
                        NextTask();
                    }
                    break;

                //аркадия ТАСК 46
                case 46:
                    if (Player.maxMap >= 9)
                    {
                        NextTask();
                    }
                    break;
                
                //захватите город курраду
                case 47:
                    if (Player.maxBaseArea >= 13)
                    {
                        NextTask();
                    }
                    break;

                //посмотрите на карту
                case 48:
                    if (Player.maxMap >= 10)
                    {
                        NextTask();
                    }
                    break;
                //захватите базу пиксад (Захват города)
                case 49:
                    if (Player.maxBaseArea >= 14)
                    {
                        NextTask();
                    }
                    // Completing task 49 sets task 50, which has no case here.
                    break; 
                 
            }
        }  

    }


    /// <summary>
    /// Only counts during task 27; calls at any other time are ignored.
    /// </summary>
    static public void  AttackTown() {
        if (Player.task == 27)
            attackTown = true;
    }


    static public void NextTask()
    {
        // Shows the next task's window and resets subTask to 0.
        Player.task++;
        Player.subTask = 0;
        windowOpened = false;
        OpenWindow();
    }
    
    static public void SetTask(int i)
    {
        // Same steps as NextTask, but can jump to any task number.
        Player.task = i;
        Player.subTask = 0;
        
        windowOpened = false;
        OpenWindow();

    }

    static public void SolveTownsTask() {  townsSolved = true; }

    static public void MoveCargo()   { movedCargo = true; }

    static public void SolveAbordage() { if (Player.task == 21) abordageDone = true; }

    static public bool IsReadyForBattle()
    {
        Ship ship = ShipControl.GetShip();
        // Ready when a ship exists and holds at least 50 of the ball cargo.
        if (ship && ship.manifest.hold.GetCount(eCargo.ball) > 49)
            return true;
        else return false;

    }
}
