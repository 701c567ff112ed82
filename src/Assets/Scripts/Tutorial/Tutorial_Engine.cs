using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

[ExecuteInEditMode]
public class TutorialEngine : MonoBehaviour
{
	public static TutorialEngine Instance = null;
	public bool FirstTutorial = true;
	public GameObject blockGO;
	[SerializeField]
	public int SelectedStep;
	public GameObject BackPanel;
	public RectTransform Adviser;
	public RectTransform RectMask;
	public GameObject[] maskArrows;
	public RectTransform OneButtonContainer;
	public RectTransform TwoButtonContainer;
	public TextVerticalSizeFitter TutorialText;

	public Sprite[] MaskImages;
	public Sprite[] AdviserImages;
	[SerializeField]
	private Image RectMaskImage;
	private RectTransform TutorialTextPanel;

	public enum CountObj
	{
		One,
		Two
	}

	public enum FocusButton
	{
		Build,
		Upgrade,
		Fast
	}

	[System.Serializable]
	public struct StepsArray
	{
		public string StepName;
		public int StepId;
		public bool isUsePointer;
		public int pointerIndex;

		[Header("Mask Settings")]
		[Space(5)]
		public bool UseMask;
		public RectTransform TargetPosition;
		public bool OnlyButton;

		[Space(5)]
		[Header("Tutorial Text Settings")]
		public bool UseText;
		public string TutorialText;
		public Vector3 TextPanelPosition;

		[Header("Adviser Settings")]
		[Space(5)]
		public bool UseAdviser;
		public Vector3 AdviserPosition;
		public Quaternion AdviserRotation;

		[Space(5)]
		[Header("Buttons")]
		public bool UseButtons;
		public CountObj CountButtons;
		public Vector3 ButtonsContainer;

		[Space(5)]
		[Header("Camera Settings")]
		public bool UseCameraPosition;
		public Vector3 CameraTargetPosition;

		[Space(5)]
		[Header("UI Reference")]
		public bool UIReference;
		public FocusButton CapitalButton;
	}

	public int CurrentStepID = -1;
	public StepsArray[] Steps;
	public Additional AdditionalStuff;
	public static bool InProgress = false;
	private IndexedDictionary TutorialDictionary = new IndexedDictionary();

	/// <summary>
	/// A click-driven sequence in four phases tracked by Actions4. Phases 0–2 each pause the battle
	/// and show the next prompt. Phase 3 unpauses, hides the masks and clears
	/// isReinforcmentStepStart, which returns clicks to the normal step flow.
	/// </summary>
	public void ReinforcementStep()
	{
		SetMainCamera(BattleInterface.Instance.BattleCamera);
		if (Actions4 == 0)
		{
			TutorialTextPanel.anchoredPosition = new Vector2(4.8f, -253.6f);
			BackPanel.SetActive(true);
			RectMask.gameObject.SetActive(true);
			TutorialText.gameObject.SetActive(true);
			SetMask(BattleInterface.Instance.ReinforcementModeButtonImage.transform as RectTransform);
			TutorialText.SetText(TextController.Instance.getText("Tutorial.Name.33.1"));
			maskArrows[0].gameObject.SetActive(true);
			BattleController.Pause = true;
			Actions4++;
			isReinforcmentStepStart = true;
		}
		else if (Actions4 == 1)
		{
			ReinforcementModeButton.Instance.SwitchMode();
			SetMask(UnitPanel.Instance.CardsArray[0].transform as RectTransform);
			TutorialText.SetText(TextController.Instance.getText("Tutorial.Name.33.2"));
			BattleController.Pause = true;
			Actions4++;
		}
		else if (Actions4 == 2)
		{
			UnitPanel.Instance.SelectFirst();
			TutorialTextPanel.anchoredPosition = new Vector2(4.8f, -449.4f);
			TutorialText.SetText(TextController.Instance.getText("Tutorial.Name.33.3"));
			RectMask.gameObject.SetActive(false);
			AdditionalStuff.MaskList[6].SetActive(true);
			maskArrows[0].gameObject.SetActive(false);
			BattleController.Pause = true;
			Actions4++;
		}
		else if (Actions4 == 3)
		{
			// This also unpauses the battle and hides every additional mask, before the remaining
			// reinforcement UI is hidden.
			SkipAdditionalStuff();
			AdditionalStuff.MaskList[6].SetActive(false);
			TutorialText.gameObject.SetActive(false);
			BackPanel.SetActive(false);
			isReinforcmentStepStart = false;
		}
	}

	public void SkipAdditionalStuff()
	{
		BattleController.Pause = false;
		// OnTimeResume may have no subscribers, and invoking a null delegate would throw.
		if (BattleController.OnTimeResume != null)
		{
			BattleController.OnTimeResume();
		}
		foreach (GameObject obj in AdditionalStuff.MaskList)
		{
			obj.SetActive(false);
		}
	}

	public bool isReinforcmentStepStart { get; private set; }

	public void Awake()
	{
		Instance = this;
		// Steps are added in array order, and that order sets what GetNextStep returns.
		for (int i = 0; i < Steps.Length; i++)
		{
			StepsArray step = Steps[i];
			TutorialDictionary.Add(step.StepId, step);
		}
	}

	public void Deactivate()
	{
		BackPanel.gameObject.SetActive(false);
		RectMask.gameObject.SetActive(false);
		TutorialText.gameObject.SetActive(false);
		OneButtonContainer.gameObject.SetActive(false);
		TwoButtonContainer.gameObject.SetActive(false);
		InProgress = false;
	}

	public void Activate()
	{
		BackPanel.gameObject.SetActive(true);
		InProgress = true;
	}

	public void Start()
	{
		TutorialTextPanel = TutorialText.GetComponent<RectTransform>();
		InProgress = false;
		// TryLoadTutorial unsubscribes itself, so the tutorial is loaded on the first map load
		// only.
		MapController.OnMapLoaded += TryLoadTutorial;
	}

    public int GetStepID(int index)
    {
        if (index >= 0 && index < Steps.Length)
        {
            return Steps[index].StepId;
        }
        // Any index outside the Steps array gives step 10.
        return 10;
    }

	/// <summary>
	/// "Next" follows the order of the Steps array as it was added in Awake, not the numeric order
	/// of the IDs. On the last step the same ID is returned, so SetStep re-applies the current
	/// step.
	/// </summary>
	public int GetNextStep(int StepID)
	{
		int index = TutorialDictionary.IndexOf(StepID);
		if (index + 1 < TutorialDictionary.Count)
		{
			return ((StepsArray) TutorialDictionary.ElementAtIndex(index + 1)).StepId;
		}
		Debug.Log("This is last step");
		return StepID;
	}

	public void Switch()
	{
		StartCoroutine(SwitchMethods(CurrentStepID));
	}

	public void SetMask(RectTransform maskTarget)
	{
		RectMask.gameObject.SetActive(true);
		RectMask.SetAs(maskTarget);
	}

	/// <summary>
	/// Runs the work for one step and usually moves to the next one. Some steps take several calls,
	/// and a counter (Actions, Actions3) tracks how far they have got. Other steps run their whole
	/// body on each call but advance only once a game condition holds. WaitForSeconds uses scaled
	/// time, so any wait here stalls while Time.timeScale is 0.
	/// </summary>
	public IEnumerator SwitchMethods(int CurStepID)
	{
		bool ActivePanel = false;
		if (ActivePanel)
		{
			BackPanel.gameObject.SetActive(true);
		}
		int NextStep = GetNextStep(CurStepID);
		switch (CurStepID)
		{
		case 1:
			CanDo = true;
			MainController.Instance.ToTestBattle();
			yield return new WaitForSeconds(1f);
			SetStep(NextStep);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			break;
		case 2:
			// Each phase waits for the player: phase 1 needs one placed squad, phases 2 and 3 need
			// two. Phase 3 starts the battle.
			if (Actions == 0)
			{
				CanDo = true;
				BackPanel.SetActive(false);
				RectMask.gameObject.SetActive(false);
				TutorialTextPanel.gameObject.SetActive(true);
				BattleInterface.Instance.SelectFirst();
				foreach (GameObject obj in AdditionalStuff.MaskList)
				{
					obj.SetActive(false);
				}
				AdditionalStuff.MaskList[0].SetActive(true);
				Actions++;
			}
			else if (Actions == 1)
			{
				if (BattleController.Instance.MySquads.Count > 0)
				{
					foreach (GameObject obj2 in AdditionalStuff.MaskList)
					{
						obj2.SetActive(false);
					}
					AdditionalStuff.MaskList[1].SetActive(true);
					Actions++;
				}
			}
			else if (Actions == 2)
			{
				if (BattleController.Instance.MySquads.Count > 1)
				{
					foreach (GameObject obj3 in AdditionalStuff.MaskList)
					{
						obj3.SetActive(false);
					}
					BackPanel.SetActive(true);
					SetMask(UnitPanel.Instance.startBattleBtn);
					Actions++;
				}
			}
			else if (Actions == 3)
			{
				if (BattleController.Instance.MySquads.Count > 1)
				{
					BackPanel.SetActive(false);
					RectMask.gameObject.SetActive(false);
					TutorialTextPanel.gameObject.SetActive(false);
					foreach (GameObject obj4 in AdditionalStuff.MaskList)
					{
						obj4.SetActive(false);
					}
					BattleInterface.Instance.StartBattle();
					Actions++;
				}
			}
			else if (Actions == 4)
			{
				yield return new WaitForSeconds(1f);
				BattleInterface.Instance.MoveTransform(BattleInterface.Instance.BattleCamera.transform, new Vector3(0.84f, 14f, 3.8f), GoEaseType.SineInOut, 1f);
				BattleInterface.Instance.IgnoreInput = true;
				BattleSoundManager.Instance.PlayReinforcementSound();
				yield return new WaitForSeconds(2.8f);
				BattleInterface.Instance.IgnoreInput = false;
				SetStep(NextStep);
				BackPanel.SetActive(true);
				RectMask.gameObject.SetActive(false);
				TutorialTextPanel.gameObject.SetActive(true);
				// Time is frozen only after both waits above, because the scaled waits would never
				// finish at timeScale 0. Step 3 sets it back to 1.
				Time.timeScale = 0f;
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
			}
			break;
		case 3:
			CanDo = true;
			BattleInterface.Instance.SpawnHelpArmy();
			BattleInterface.Instance.MoveTransform(BattleInterface.Instance.BattleCamera.transform, new Vector3(0.954f, 14f, -10.18f), GoEaseType.SineInOut, 1f);
			Time.timeScale = 1f;
			BattleSoundManager.Instance.PlayReinforcementSound();
			BackPanel.SetActive(false);
			RectMask.gameObject.SetActive(false);
			TutorialTextPanel.gameObject.SetActive(false);
			OneButtonContainer.gameObject.SetActive(false);
			TwoButtonContainer.gameObject.SetActive(false);
			SetMainCamera(Interface.Instance.UICamera.GetComponent<Camera>());
			Interface.Instance.SetCityBurned();
			Interface.Instance.FireHolder.SetActive(true);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			break;
		case 4:
			CanDo = true;
			Interface.Instance.BlackFade.gameObject.SetActive(true);
			Interface.Instance.BlackFade.Play("Fade", 0, 0f);
			yield return new WaitForSeconds(1.5f);
			Interface.Instance.FinishFirstTutorial();
			Interface.Instance.SetCityNormal();
			BackPanel.SetActive(false);
			RectMask.gameObject.SetActive(false);
			TutorialTextPanel.gameObject.SetActive(false);
			OneButtonContainer.gameObject.SetActive(false);
			yield return new WaitForSeconds(1f);
			Interface.Instance.MoveTransform(Interface.Instance.CapitalCamera.transform, new Vector3(-5.18f, 5.67f, -10f), GoEaseType.SineInOut, 1f);
			yield return new WaitForSeconds(1f);
			Interface.Instance.BlackFade.gameObject.SetActive(false);
			SetStep(NextStep);
			CanDo = true;
			BackPanel.SetActive(true);
			RectMask.gameObject.SetActive(false);
			TutorialTextPanel.gameObject.SetActive(true);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			break;
		case 10:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			break;
		case 20:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			CapitalMap.CurrentBuildingID = 2;
			Interface.Instance.OpenCapitalBuild();
			break;
		case 30:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			CapitalMap.CurrentBuildingID = 2;
			Interface.Instance.CloseCapitalBuild();
			ServerController.Instance.StartCapitalBuilding(2, CapitalMap.CurrentPlaceID);
			break;
		case 40:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			break;
		case 50:
			// For step 50, CurStepID + -10 is 40. Step 40 is reported here too because TryNextStep
			// jumps from 40 to 50 without ever calling SetStep(50).
			ServerController.Instance.AddTurorialChainStep(CurStepID + -10);
            ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			CapitalMap.CurrentBuildingID = 2;
			break;
		case 60:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			CapitalMap.CurrentBuildingID = 2;
			Interface.Instance.OpenBarackWindow();
			break;
		case 70:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			CapitalMap.CurrentBuildingID = 2;
			break;
		case 80:
			// Reports and advances only after at least two barracks hires. CanDo is set either
			// way.
			if (BarrackHireCounter >= 2)
			{
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
				SetStep(NextStep);
			}
			CanDo = true;
			break;
		case 90:
			// Needs at least three ready units. Until then the step does nothing, including CanDo.
			if (Player.Instance.GetReadyUnitCount() >= 3)
			{
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
				Interface.Instance.CloseBarackWindow();
				SetStep(NextStep);
				CanDo = true;
			}
			break;
		case 91:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			break;
		case 100:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			MapController.Instance.OpenFirstCity();
			Debug.Log("Open City Window");
			break;
		case 110:
			// The first call reports the step and changes the prompt in place. Every later call
			// shows the mask on InitPos and advances without reporting again.
			if (Actions3 == 0)
			{
				ActivatePointer(1);
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
				CanDo = true;
				Interface.Instance.CloseCityCapture();
				yield return new WaitForSeconds(1f);
				TutorialTextPanel.anchoredPosition = new Vector2(-4.8f, -271.8f);
				TutorialText.SetText(TextController.Instance.getText("Tutorial.Name.121"));
				OneButtonContainer.gameObject.SetActive(false);
				Actions3++;
			}
			else
			{
				BackPanel.SetActive(true);
				RectMask.gameObject.SetActive(true);
				TutorialTextPanel.gameObject.SetActive(true);
				OneButtonContainer.gameObject.SetActive(true);
				SetStep(NextStep);
				SetMask(UnitPanel.Instance.InitPos);
			}
			break;
		case 120:
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CanDo = true;
			BattleInterface.Instance.SelectFirst();
			break;
		case 130:
			CanDo = true;
			if (BattleController.Instance.MySquads.Count >= 1)
			{
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
				SetStep(NextStep);
			}
			break;
		case 140:
			CanDo = true;
			// Two squads hide the guide and show the start pointer. Advancing also needs at least
			// 20 army points, and it pauses the battle for the next prompt.
			if (BattleController.Instance.MySquads.Count >= 2)
			{
				Debug.Log("Place Second Unit OK");
				BackPanel.SetActive(false);
				RectMask.gameObject.SetActive(false);
				TutorialTextPanel.gameObject.SetActive(false);
				BattleInterface.Instance.startBtnPointer.SetActive(true);
				if (BattleController.Instance.ArmyPoints >= 20)
				{
					ServerController.Instance.AddTurorialChainStep(CurStepID);
					ServerController.Instance.StartTutorialChain();
					SetStep(NextStep);
					SetMask(UnitPanel.Instance.InitPos);
					BackPanel.SetActive(true);
					RectMask.gameObject.SetActive(true);
					TutorialTextPanel.gameObject.SetActive(true);
					BattleController.Pause = true;
				}
			}
			break;
		case 150:
			CanDo = true;
			BackPanel.SetActive(true);
			RectMask.gameObject.SetActive(true);
			TutorialTextPanel.gameObject.SetActive(true);
			BattleInterface.Instance.SelectFirst();
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			break;
		case 160:
			CanDo = true;
			// This is the opposite of step 140's threshold: the battle resumes only once army
			// points drop below 20.
			if (BattleController.Instance.ArmyPoints < 20)
			{
				BackPanel.SetActive(false);
				RectMask.gameObject.SetActive(false);
				TutorialTextPanel.gameObject.SetActive(false);
				BattleController.Pause = false;
				BattleController.Instance.ResumeTime();
				ServerController.Instance.AddTurorialChainStep(CurStepID);
				ServerController.Instance.StartTutorialChain();
				GameObject campera = Interface.Instance.GetUICamera();
				SetMainCamera(campera.GetComponent<Camera>());
			}
			break;
		case 170:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			break;
		case 180:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			break;
		case 190:
			CanDo = true;
			// The mask image stays hidden while the building is shown and for 0.4 s after. It
			// reappears only after SetStep has placed the mask for the next step.
			RectMaskImage.gameObject.SetActive(false);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			CapitalMap.CurrentBuildingID = 1;
			CapitalMap.Instance.CityHallObject.ShowBuilding();
			yield return new WaitForSeconds(0.4f);
			SetStep(NextStep);
			RectMaskImage.gameObject.SetActive(true);
			break;
		case 200:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 1;
			break;
		case 210:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 1;
			break;
		case 220:
			CanDo = true;
			RectMaskImage.gameObject.SetActive(true);
			break;
		case 230:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 1;
			break;
		case 240:
			CanDo = true;
			RectMaskImage.gameObject.SetActive(false);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			CapitalMap.CurrentBuildingID = 9;
			CapitalMap.Instance.AcademyObject.ShowBuilding();
			yield return new WaitForSeconds(0.4f);
			SetStep(NextStep);
			RectMaskImage.gameObject.SetActive(true);
			break;
		case 250:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 9;
			break;
		case 260:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 9;
			Interface.Instance.CloseCapitalBuild();
			break;
		case 270:
			CanDo = true;
			RectMaskImage.gameObject.SetActive(false);
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			CapitalMap.CurrentBuildingID = 9;
			CapitalMap.Instance.AcademyObject.ShowBuilding();
			yield return new WaitForSeconds(0.4f);
			SetStep(NextStep);
			RectMaskImage.gameObject.SetActive(true);
			break;
		case 300:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 9;
			Interface.Instance.OpenAcademiaWindow();
			break;
		case 310:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			SetStep(NextStep);
			CapitalMap.CurrentBuildingID = 9;
			Interface.Instance.CloseAcademiaWindow();
			break;
		case 320:
			CanDo = true;
			ServerController.Instance.AddTurorialChainStep(CurStepID);
			ServerController.Instance.StartTutorialChain();
			BackPanel.SetActive(false);
			RectMask.gameObject.SetActive(false);
			TutorialTextPanel.gameObject.SetActive(false);
			OneButtonContainer.gameObject.SetActive(false);
			// This is the final step. The tutorial panels close and the storyline starts.
			Deactivate();
			ServerController.Instance.StartStoryline();
			break;
		}
		yield return null;
	}

	public void SetMainCamera(Camera camera)
	{
		GetComponent<Canvas>().worldCamera = camera;
	}

	/// <summary>
	/// Shows only the arrow at index. An index of -1 or one past the end hides all arrows.
	/// </summary>
	private void ActivatePointer(int index)
	{
		for (int i = 0; i < maskArrows.Length; i++)
		{
			maskArrows[i].SetActive(index == i);
		}
	}

	public void ClickOnButton(int StepID = -1)
	{
		// While the reinforcement sequence runs, every click goes to ReinforcementStep and the
		// step dictionary is bypassed.
		if (isReinforcmentStepStart)
		{
			ReinforcementStep();
			return;
		}
		StepsArray stepArray = (StepsArray)TutorialDictionary[CurrentStepID];
		LogController.CheckNullReport(stepArray, "Step " + CurrentStepID + " is not found");
		// Stays false for one second after Pause starts, so clicks in that window are ignored.
		if (ReqestLoaded)
		{
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			eventDataCurrentPosition.position = Input.mousePosition;
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			bool flag = false;
			// Step 40 never advances from a click. It moves on only through TryNextStep, which
			// remaps it to 50.
			if (CurrentStepID != 40)
			{
				foreach (RaycastResult go in results)
				{
					// Without OnlyButton, clicking any TutorialObject counts as progress. A
					// TutorialButton counts as progress even when its click is not invoked.
					if (!stepArray.OnlyButton && go.gameObject.tag == "TutorialObject")
					{
						flag = true;
					}
					if (go.gameObject.tag == "TutorialButton")
					{
						Button button = go.gameObject.GetComponent<Button>();
						flag = true;
						if (LogController.CheckNullReport(button, "Buttton component not found"))
						{
							break;
						}
						// Only persistent listeners, the ones set in the inspector, are counted.
						// Listeners added from code alone still lead to a bug report and no
						// Invoke.
						if (button.onClick.GetPersistentEventCount() == 0)
						{
							LogController.BugReport("Tutorial button has no events");
							break;
						}
						button.onClick.Invoke();
						break;
					}
				}
			}
			if (flag)
			{
				flag = false;
				// Started by name, unlike Switch, so the routine can also be stopped by name.
				StartCoroutine("SwitchMethods", CurrentStepID);
			}
		}
	}

	public void TryNextStep()
	{
		if (CurrentStepID == 40)
		{
			CurrentStepID = 50;
		}
		// Outside battle, step 160 moves on here without SwitchMethods, so nothing is sent to the
		// server for it. Case 160 itself never calls SetStep.
		if (CurrentStepID == 160 && !MainController.InBattle)
		{
			BackPanel.SetActive(true);
			int step = GetNextStep(CurrentStepID);
			StaticContent.Instance.Show();
			SetStep(step);
		}
		else
		{
			StartCoroutine("SwitchMethods", CurrentStepID);
		}
	}

	/// <summary>
	/// Blocks ClickOnButton for one second. The wait uses scaled time, so it lasts longer while the
	/// game runs slowly and never ends while timeScale is 0.
	/// </summary>
	public IEnumerator Pause()
	{
		ReqestLoaded = false;
		yield return new WaitForSeconds(1f);
		ReqestLoaded = true;
		yield break;
	}

	public void SetStep(int StepID, bool IsStart = false, bool IsEnd = false)
	{
		// Saves the step being left, not the new one, so it must run before CurrentStepID is
		// overwritten.
		TutorialFixer.SaveStep(CurrentStepID);
		CurrentStepID = StepID;
		if (IsStart)
		{
			BackPanel.SetActive(true);
			InProgress = true;
		}
		StepsArray stepArray = (StepsArray)TutorialDictionary[StepID];
		// Steps below 91 force the capital map, and steps 100 and 170 force the world map. Any
		// other step leaves the current map as it is.
		if (StepID < 91)
		{
			Interface.Instance.ToCapitalMap();
		}
		else if (StepID == 100 || StepID == 170)
		{
			Interface.Instance.ToWorldMap();
		}
		if (stepArray.UseMask)
		{
			if (StepID >= 120 && StepID <= 160)
			{
				Canvas comp = RectMask.GetComponentInChildren<Canvas>(true);
				comp.sortingLayerName = "Canvas";
			}
			else
			{
				Canvas comp2 = RectMask.GetComponentInChildren<Canvas>(true);
				comp2.sortingLayerName = "UITop";
			}
            // Runs after the range check above, so steps 2 and 3 end on the "Canvas" layer even
            // though they fall outside 120–160.
            if (StepID >= 2 && StepID <= 3)
			{
				Canvas comp3 = RectMask.GetComponentInChildren<Canvas>(true);
				comp3.sortingLayerName = "Canvas";
			}
			SetMask(stepArray.TargetPosition);
			if (stepArray.UIReference)
			{
				GameObject refButton = null;
				if (stepArray.CapitalButton == FocusButton.Build)
				{
					refButton = CapitalMap.Instance.BuildButton;
				}
				else if (stepArray.CapitalButton == FocusButton.Fast)
				{
					refButton = CapitalMap.Instance.FastButton;
				}
				else if (stepArray.CapitalButton == FocusButton.Upgrade)
				{
					refButton = CapitalMap.Instance.UpgradeButton;
				}
				if (refButton != null)
				{
					Vector3 maskPos = refButton.GetComponent<RectTransform>().anchoredPosition;
					Vector3 localTransform = refButton.transform.parent.transform.localPosition;
					maskPos.x += localTransform.x;
					maskPos.y += localTransform.y;
					// Runs after SetMask, so this overrides the mask position. It is the button's
					// anchoredPosition plus its parent's localPosition. Example: a button at (10,
					// 20) in a parent at (100, -50) puts the mask at (110, -30).
					RectMask.anchoredPosition = maskPos;
				}
			}
		}
		else
		{
			RectMask.gameObject.SetActive(false);
		}
		if (stepArray.UseText)
		{
			TutorialTextPanel.gameObject.SetActive(true);
			TutorialTextPanel.anchoredPosition = stepArray.TextPanelPosition;
			TutorialText.SetText(TextController.Instance.getText(stepArray.TutorialText, TutorialText));
		}
		else
		{
			TutorialTextPanel.gameObject.SetActive(false);
		}
		if (stepArray.UseButtons)
		{
			if (stepArray.CountButtons == CountObj.One)
			{
				TwoButtonContainer.gameObject.SetActive(false);
				OneButtonContainer.gameObject.SetActive(true);
				OneButtonContainer.anchoredPosition = stepArray.ButtonsContainer;
			}
			else
			{
				OneButtonContainer.gameObject.SetActive(false);
				TwoButtonContainer.gameObject.SetActive(true);
				TwoButtonContainer.anchoredPosition = stepArray.ButtonsContainer;
			}
		}
		else
		{
			OneButtonContainer.gameObject.SetActive(false);
			TwoButtonContainer.gameObject.SetActive(false);
		}
		if (stepArray.UseCameraPosition)
		{
			// Steps 91 to 170 inclusive move the global camera. All other steps move the capital
			// camera.
			if (StepID < 91 || StepID > 170)
			{
				GameObject camera = Interface.Instance.GetCapitalCamera();
				camera.transform.localPosition = stepArray.CameraTargetPosition;
			}
			else
			{
				GameObject mainGO = Interface.Instance.GetGlobalCamera();
				mainGO.transform.localPosition = stepArray.CameraTargetPosition;
				Debug.Log("Set Main Camera");
			}
		}
		// A step without a pointer passes -1, which hides every arrow.
		ActivatePointer((!stepArray.isUsePointer) ? -1 : stepArray.pointerIndex);
		if (IsEnd)
		{
			InProgress = false;
			BackPanel.SetActive(false);
		}
	}

	public void TryLoadTutorial()
	{
		StartCoroutine(OnlineBuffer.Instance.LoadTutorial());
		MapController.OnMapLoaded -= TryLoadTutorial;
	}

	public void Skip()
	{
		StartCoroutine(SkipAll());
	}

	/// <summary>
	/// Queues every step ID in array order and sends them all in one chain, so the server records
	/// the whole tutorial as done.
	/// </summary>
	public IEnumerator SkipAll()
	{
		InProgress = false;
		Deactivate();
		StepsArray[] steps = Steps;
		for (int i = 0; i < steps.Length; i++)
		{
			StepsArray step = steps[i];
			ServerController.Instance.AddTurorialChainStep(step.StepId);
		}
		ServerController.Instance.StartTutorialChain();
		yield return null;
	}

	public bool IsTutorActiveNow()
	{
		// Counts as active while step 320 is not yet recorded, or while the current step lies
		// strictly between 0 and 320.
		return !OnlineBuffer.Instance.MyTutorials.ContainsKey(320) || (CurrentStepID > 0 && CurrentStepID < 320);
	}

	public static int BarrackHireCounter = 0;
	public bool CanDo = false;
	public GameObject FakeRaycastTarget;
	private int Counter = 0;
	private int Actions = 0;
	private int Actions3 = 0;
	private int Actions4 = 0;
	private Vector3 TempCameraPos;
	public bool ReqestLoaded = true;
}
