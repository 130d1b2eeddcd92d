/*
 * Shows a scrollable page of joinable sessions taken from the master-server host list held by
 * MultiplayerSession.instance. On enable, and whenever that list's count or its fetching flag
 * changes, FillHostsFromMasterServer copies the hosts that are neither full nor banned into hosts.
 * FillHosts then writes them, starting at firstHostIndex, into a fixed pool of line objects that
 * InitLines clones once from firstLine. StepScroll turns drag movement or held scroll buttons into
 * one-line steps through ScrollLines. Scrolling past the last host asks the session for more hosts
 * and marks a one-line advance for when they arrive.
 */
using UnityEngine;
using System;


using System.Collections.Generic;
using HomeNet;

[Serializable]
public class MultiplayerManualSessionsListScreen : MonoBehaviour
{
	public MultiplayerSession session;
	
	public GameObject firstLine;
	public GameObject nextLine;
	public int maxLinesCount = 8;
	public int getMaxSessionsCount = 10;
	
	public float scrollSpeed = 5;
	public bool scaleScrollSpeed = false;
	
	public GameObject buttonScrollUp;
	public GameObject buttonScrollDown;
	
	public GameObject infoNoSession;
	public GameObject buttonSearchAgain;
	
	/// <summary>
	/// Snapshot taken by FillHostsFromMasterServer; Update compares the live list against it to
	/// decide whether to redraw.
	/// </summary>
	int lastHostsFromMasterCount;
	bool lastGettingHostsFromMaster;
	/// <summary>
	/// Index in hosts of the entry shown in the first line.
	/// </summary>
	int firstHostIndex;
	List<NetSessionInfo> hosts = new List<NetSessionInfo>();
    List<MultiplayerManualSessionLine> lines;
	
	public virtual void Start()
	{
	}
	
	public virtual void OnEnable()
	{
		// Cleared so a more-hosts request from an earlier visit cannot shift the list.
		scrollDownOnNewHost = false;
		
		FillHostsFromMasterServer();
		DebugLogHosts();
		
		// The first call also builds the line pool through InitLines.
		FillHosts(0);
	}
	
	public virtual void Update()
    {
		List<NetSessionInfo> listHosts = MultiplayerSession.instance.GetListHostsFromMaster();
		if (listHosts != null)
		{
			// Only a change in count or in fetch state triggers a redraw; a list replaced by
			// another of the same size while the flag stays the same is not redrawn.
			if (listHosts.Count != lastHostsFromMasterCount || MultiplayerSession.instance.IsGettingHostsFromMaster() != lastGettingHostsFromMaster)
			{
				// список хостов изменился - обновим строки
				InitLines();
				
				FillHostsFromMasterServer();
				
				// Set by ScrollLines when it asked for more hosts; it is consumed once the fresh
				// snapshot shows no fetch running. Example: 10 hosts, 8 lines, first index 2, and
				// one host arrives: the index becomes 3, so the last line shows the new host.
				if (scrollDownOnNewHost && !lastGettingHostsFromMaster)
				{
					firstHostIndex++;
					scrollDownOnNewHost = false;
				}
				
				FillHosts(firstHostIndex);
			}
		}
		
        StepScroll();
    }
	
	public virtual void InitLines()
	{
		
		if (lines != null)
			return;
        
        lines = new List<MultiplayerManualSessionLine>();
        
        Vector3 pos = Vector3.zero;
		
        // The distance from nextLine to the host label of firstLine is both the spacing between
        // clones and lineSize, the scroll amount that moves one line.
        float delta = nextLine.transform.position.y - ((MultiplayerManualSessionLine)firstLine.GetComponent(typeof(MultiplayerManualSessionLine))).host.gameObject.transform.position.y;
        lineSize = Mathf.Abs(delta);
        GameObject newLine = null;
		MultiplayerManualSessionLine line;
		for (int i = 0; i < maxLinesCount; i++)
        {
            // Clone i is placed at the template position offset by i times delta.
            newLine = (GameObject)Instantiate(firstLine, firstLine.transform.position + pos, firstLine.transform.rotation);
            newLine.transform.parent = firstLine.transform.parent;
            newLine.transform.localScale = firstLine.transform.localScale;
			
			line = (MultiplayerManualSessionLine)newLine.GetComponent(typeof(MultiplayerManualSessionLine));
            // Each clone is told its slot index; OnClickLine turns a slot index into a hosts
            // index.
            line.gameObject.SendMessage("MUI_SetParam", i);
			line.gameObject.SetActive(false);
            lines.Add(line);

            pos.y += delta;
        }

        // The template is made inert and hidden, so only the clones show; nextLine serves only as
        // a spacing marker.
        firstLine.SendMessage("MUI_SetFunction", string.Empty);
        Destroy(firstLine.GetComponent(typeof(BoxCollider)));
        firstLine.SetActive(false);
		
		nextLine.SetActive(false);
    }
	
	public virtual void FillHosts(int firstIndex)
	{
		InitLines();
		
		firstHostIndex = firstIndex;
		// Clamping keeps the pool full when there are enough hosts. Example: 10 hosts, 8 lines,
		// asked for 5: 10-5 < 8, so the index becomes max(2, 0) = 2; with 3 hosts it becomes 0.
		if (firstHostIndex < 0)
			firstHostIndex = 0;
		if (hosts.Count - firstHostIndex < lines.Count)
			firstHostIndex = Mathf.Max(hosts.Count - lines.Count, 0);
		
		for (int i = 0; i < lines.Count; i++)
			if (firstHostIndex + i >= hosts.Count)
				lines[i].gameObject.SetActive(false);
			else if (hosts[firstHostIndex + i].customParams.Length < 2)
				Debug.LogError("Invalid customParams in host");
			else
			{
				lines[i].host.text = Trl.Get("tNetSessionsLabelHostName") + " " + hosts[firstHostIndex+i].customParams[0];
				
                MultiplayerGameConfig config = session.GetSessionConfigFromCustomParams(hosts[firstHostIndex + i].customParams[1]);
                string playersCountText;
                // PvE shows players against AI ships; other types split playersCount into two
                // equal teams, e.g. 6 gives 3 and 3.
                if (config.gameType == eMultiGameType.eMultiGameTypePvE)
                    playersCountText = Trl.GetFormat("tNetPlayerCountFormat", config.playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(config.playersCount).ToString());
                else
                    playersCountText = Trl.GetFormat("tNetPlayerCountFormat", (config.playersCount / 2).ToString(), (config.playersCount / 2).ToString());
					
				lines[i].gameType.text = Trl.Get("tNetSessionsLabelGameType") + " " + Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), config.gameType)) + "   " + playersCountText;
				lines[i].playerCount.text = Trl.Get("tNetSessionsLabelPlayers") + " " + hosts[firstHostIndex+i].playersCount + "/" + hosts[firstHostIndex+i].maxPlayersCount;
				lines[i].shipType.text = Trl.Get("tNetSessionsLabelShipType") + " " + Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), config.localPlayerShip.type)) + " - " + Trl.GetFormat("tNetTierInfoFormat", ShipData.tier[(int)config.localPlayerShip.type].ToString());
                   
				lines[i].gameObject.SetActive(true);
			}
		
		UpdateScrollsAndInfo();
	}
	
	public virtual void UpdateScrollsAndInfo()
	{
		// Scroll buttons appear only when hosts overflow one page, or exactly fill it while the
		// master has more to give.
		if (hosts.Count > lines.Count || (hosts.Count == lines.Count && MultiplayerSession.instance.HaveMoreHostsFromMaster()))
		{
			buttonScrollUp.SetActive(true);
			buttonScrollUp.SendMessage("SetEnabled", (firstHostIndex > 0), SendMessageOptions.DontRequireReceiver);
			
			buttonScrollDown.SetActive(true);
			bool enable = false;
			// Down stays enabled at the exact end of the list when more hosts can be requested, so
			// pressing it reaches ScrollLines' fetch branch.
			if ((firstHostIndex + lines.Count) < hosts.Count || ((firstHostIndex + lines.Count) == hosts.Count && MultiplayerSession.instance.HaveMoreHostsFromMaster()))
				enable = true;
			buttonScrollDown.SendMessage("SetEnabled", enable, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			buttonScrollUp.SetActive(false);
			buttonScrollDown.SetActive(false);
		}
		
		// The no-session notice appears only when the list is empty and no fetch is running.
		if (hosts.Count > 0 || MultiplayerSession.instance.IsGettingHostsFromMaster())
		{
			if (infoNoSession)
				infoNoSession.SetActive(false);
			if (buttonSearchAgain)
				buttonSearchAgain.SetActive(false);
		}
		else
		{
			if (infoNoSession)
				infoNoSession.SetActive(true);
			if (buttonSearchAgain)
				buttonSearchAgain.SetActive(true);
		}
	}
	
	float scrollUpPressTime;
	float scrollDownPressTime;
	/// <summary>
	/// Set by ScrollLines after requesting more hosts; Update consumes it.
	/// </summary>
	bool scrollDownOnNewHost;
	
	float lineSize;
	/// <summary>
	/// Scroll amount accumulated since the last one-line step.
	/// </summary>
	float scrollSum;
	
	public virtual void StepScroll()
	{
		float delta = 0;
		if (MUI_Input.drag)
			delta = MUI_Input.vDrag.y;
		
		BoolRef state = new BoolRef();
		
		state.val = false;
		buttonScrollUp.SendMessage("IsDown", state, SendMessageOptions.DontRequireReceiver);
		if (state.val)
		{
			// A press time of 0 means not held; the first held frame records the time, and
			// continuous scrolling starts after 0.2 s.
			if (scrollUpPressTime == 0)
				scrollUpPressTime = Time.time;
			
			// кнопка удерживается - постоянно скроллим
			if (Time.time - scrollUpPressTime > 0.2f)
				delta = -scrollSpeed * Time.deltaTime * 15;
		}
		else
			scrollUpPressTime = 0;

		state.val = false;
		buttonScrollDown.SendMessage("IsDown", state, SendMessageOptions.DontRequireReceiver);
		// Checked after the up button, so if both are held, down wins.
		if (state.val)
		{
			if (scrollDownPressTime == 0)
				scrollDownPressTime = Time.time;
			
			// кнопка удерживается - постоянно скроллим
			if (Time.time - scrollDownPressTime > 0.2f)
				delta = scrollSpeed * Time.deltaTime * 15;
		}
		else
			scrollDownPressTime = 0;
		
		// With no input the accumulated amount is dropped, so partial movement never carries over
		// to the next gesture.
		if (delta == 0)
			scrollSum = 0;
		else
		{
			float scaleScroll = 1;
			if (scaleScrollSpeed)
				scaleScroll = 1f / MUI_data.scale;
			// Example: scrollSpeed 5, no scaling, a held button at dt 0.02 gives delta 1.5, and
			// the sum grows by 1.5*5/1000 = 0.0075 per frame on a 1000-pixel-high screen.
			scrollSum += delta * scaleScroll  * scrollSpeed / Screen.height;
			
			// At most one line is stepped per frame; the remainder stays in scrollSum.
			if (Mathf.Abs(scrollSum) > lineSize)
			{
				// поставим на линию странице в списке принудительно mui_up, чтобы нажим на нее не игнорился из-за драга
				if(MUI_Input.MUIObject)
				{
					for (int i = 0; i < lines.Count; i++)
						if (MUI_Input.MUIObject == lines[i].gameObject)
						{
							MUI_Input.MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
							MUI_Input.MUIObject = null;
							break;
						}
				}
				
				if (scrollSum >= 0)
				{
					scrollSum -= lineSize;
					ScrollLines(1);
				}
				else
				{
					scrollSum += lineSize;
					ScrollLines(-1);
				}
				
				
			}
		}
		
	}
	
	public virtual void ScrollLines(int count)
	{
		// Same clamping as FillHosts; the step is applied only if it actually moves the index.
		int index = firstHostIndex + count;
		if (index < 0)
			index = 0;
		if (hosts.Count - index < lines.Count)
			index = Mathf.Max(hosts.Count - lines.Count, 0);
		
		if (index != firstHostIndex)
			FillHosts(index);
		else if ((firstHostIndex + lines.Count) == hosts.Count && MultiplayerSession.instance.HaveMoreHostsFromMaster() && !MultiplayerSession.instance.IsGettingHostsFromMaster())
		{
			MultiplayerSession.instance.RequestMoreManualHostsFromMaster();
			
			scrollDownOnNewHost = true;
			
			UpdateScrollsAndInfo();
		}
	}
	
	public virtual void DebugLogHosts()
	{
		for (int i = 0; i < hosts.Count; i++)
			DevConsole.Log("Host: address=" + hosts[i].hostAddress + " gameName=" + (hosts[i].customParams.Length > 0 ? hosts[i].customParams[0] : string.Empty) + " comment=" + (hosts[i].customParams.Length > 1 ? hosts[i].customParams[1] : string.Empty));
	}
	
	public virtual void FillHostsFromMasterServer()
	{
		if (!MultiplayerSession.instance)
			return;
		
		List<NetSessionInfo> listHosts = MultiplayerSession.instance.GetListHostsFromMaster();
		
		// The snapshot is taken even for a null list, so the first non-null list counts as a
		// change.
		lastHostsFromMasterCount = (listHosts == null ? 0 : listHosts.Count);
		lastGettingHostsFromMaster = MultiplayerSession.instance.IsGettingHostsFromMaster();
		
		hosts.Clear();
		if (listHosts != null)
		{
			for (int i = 0; i < (listHosts == null ? 0 : listHosts.Count); i++)
			{
				// Full and banned sessions are skipped, so indices in hosts do not match those in
				// the master list.
				if (listHosts[i].playersCount >= listHosts[i].maxPlayersCount)
					continue;
				if (MultiplayerSession.instance.IsSessionBannedFromJoin(listHosts[i]))
					continue;
				hosts.Add(listHosts[i]);
			}
		}
	}
	
	public virtual void OnClickLine(int idx)
	{
		// Converts a slot index into an index in the filtered hosts list, which is what
		// OnSelectedManualHost receives.
		idx += firstHostIndex;
		
		if (idx < 0 || idx >= hosts.Count)
			return;
		
		session.OnSelectedManualHost(idx);
	}
	
	public virtual void OnSearchAgain()
	{
		if (MultiplayerSession.instance)
			MultiplayerSession.instance.OnJoinSessionFromStartScreen();
	}
	
	public virtual void OnBack()
	{
		session.OnBackFromManualSessionListScreen();
	}
}
