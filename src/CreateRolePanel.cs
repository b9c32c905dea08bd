/*
 * Runs the role-creation screen: the player picks a career and a sex, which updates the
 * descriptions, the highlighted button and the 3D model, then types or rolls a name and sends a
 * create or choose request. OnInit finds every widget under the Step1 root and binds its handlers.
 * OnOpen picks the first career once the camera animation reports back. The career and sex buttons
 * all go through OnChooseCareer, which calls OnClickSex to refresh the model and the sex buttons.
 * The name typed in the input field is kept in curRoleName, which both request methods read.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MoonSdk;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galletro.Client.Logic;


public class CreateRolePanel : PanelLogic
{
	/// <summary>
	/// Root object for almost every widget lookup in OnInit.
	/// </summary>
	private GameObject step1;
	/// <summary>
	/// Starts as None and is reset to None on close, so the first click on any career always counts
	/// as a change.
	/// </summary>
	private CreateRolePanel.Career curSelectCareer = CreateRolePanel.Career.None;
	private CreateRolePanel.Sex curSelectSex = CreateRolePanel.Sex.None;
	/// <summary>
	/// Career name images, indexed 0 to 2 by the career's offset from PoJun, the same as
	/// careerAbilitys and mCareerBtnList.
	/// </summary>
	private GameObject[] imageCareer;
	private GameObject[] careerAbilitys;
	private Text textFightStyle;
	private Text textCareerFeature;
	private Button crBtnMale;
	private Button crBtnFemale;
	private RectTransform[] mCareerBtnList;
	private GameObject[] mCareerNameBg;
	private GameObject srNameGroup;
	private GameObject[] srImageCamp;
	/// <summary>
	/// Name as shown in the input field, at most six characters, kept by SetmInputNameValue and
	/// read by both request methods.
	/// </summary>
	private string curRoleName = string.Empty;
	private Transform mainRoleMouseSpin;
	private InputField mInputName;
	private Button btnCreateRole;

	/// <summary>
	/// Passes the panel resource name to PanelLogic.
	/// </summary>
	public CreateRolePanel() : base("CreateRolePanel1")
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		// Passing null as the parent searches from the panel's own game object. Later lookups pass
		// step1 so that paths are resolved under it.
		this.step1 = base.gameObject.FindChild("Step1", null);
		this.curSelectCareer = CreateRolePanel.Career.None;
		this.curSelectSex = CreateRolePanel.Sex.None;
		this.curRoleName = string.Empty;
		this.imageCareer = new GameObject[]
		{
			base.gameObject.FindChild("TopPanel/CareerName1", this.step1),
			base.gameObject.FindChild("TopPanel/CareerName2", this.step1),
			base.gameObject.FindChild("TopPanel/CareerName3", this.step1)
		};
		this.mCareerBtnList = new RectTransform[3];
		this.mCareerNameBg = new GameObject[3];
		GameObject tCareerSelectRoot = base.gameObject.FindChild("DownPanel/ChooseCareer/lishi", this.step1);
		// Each of the three career buttons only reacts when its career differs from the current
		// one, so clicking an already selected career does not replay the scale tween or roll a
		// new name.
		this.BindButton(base.gameObject.FindChild<Button>("UnChoosed", tCareerSelectRoot), delegate()
		{
			if (this.curSelectCareer != CreateRolePanel.Career.PoJun)
			{
				this.curSelectCareer = CreateRolePanel.Career.PoJun;
				this.OnChooseCareer(this.curSelectCareer);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.mCareerBtnList[0] = base.gameObject.FindChild<RectTransform>("UnChoosed", tCareerSelectRoot);
		this.mCareerNameBg[0] = base.gameObject.FindChild("NameBg", tCareerSelectRoot);
		tCareerSelectRoot = base.gameObject.FindChild("DownPanel/ChooseCareer/xiaowei", this.step1);
		this.BindButton(base.gameObject.FindChild<Button>("UnChoosed", tCareerSelectRoot), delegate()
		{
			if (this.curSelectCareer != CreateRolePanel.Career.XiaYin)
			{
				this.curSelectCareer = CreateRolePanel.Career.XiaYin;
				this.OnChooseCareer(this.curSelectCareer);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.mCareerBtnList[1] = base.gameObject.FindChild<RectTransform>("UnChoosed", tCareerSelectRoot);
		this.mCareerNameBg[1] = base.gameObject.FindChild("NameBg", tCareerSelectRoot);
		tCareerSelectRoot = base.gameObject.FindChild("DownPanel/ChooseCareer/chihou", this.step1);
		this.BindButton(base.gameObject.FindChild<Button>("UnChoosed", tCareerSelectRoot), delegate()
		{
			if (this.curSelectCareer != CreateRolePanel.Career.QiSha)
			{
				this.curSelectCareer = CreateRolePanel.Career.QiSha;
				this.OnChooseCareer(this.curSelectCareer);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.mCareerBtnList[2] = base.gameObject.FindChild<RectTransform>("UnChoosed", tCareerSelectRoot);
		this.mCareerNameBg[2] = base.gameObject.FindChild("NameBg", tCareerSelectRoot);
		this.srNameGroup = base.gameObject.FindChild("TopPanel/NameBg", this.step1);
		this.srImageCamp = new GameObject[]
		{
			base.gameObject.FindChild("Camp1", this.srNameGroup),
			base.gameObject.FindChild("Camp2", this.srNameGroup)
		};
		this.careerAbilitys = new GameObject[3];
		this.careerAbilitys[0] = base.gameObject.FindChild("RightPanel/AbilityValue1", this.step1);
		this.careerAbilitys[1] = base.gameObject.FindChild("RightPanel/AbilityValue2", this.step1);
		this.careerAbilitys[2] = base.gameObject.FindChild("RightPanel/AbilityValue3", this.step1);
		this.textFightStyle = base.gameObject.FindChild<Text>("RightPanel/Introduction/Mode2", this.step1);
		this.textCareerFeature = base.gameObject.FindChild<Text>("RightPanel/Introduction/Feature2", this.step1);
		this.crBtnFemale = base.gameObject.FindChild<Button>("RightPanel/ChooseSex/Female", this.step1);
		this.crBtnMale = base.gameObject.FindChild<Button>("RightPanel/ChooseSex/Male", this.step1);
		// The sex buttons keep the current career and call OnChooseCareer again, so the texts, the
		// random name and the model are all rebuilt for the new sex.
		this.BindButton(this.crBtnMale, delegate()
		{
			if (this.curSelectSex != CreateRolePanel.Sex.Male)
			{
				this.curSelectSex = CreateRolePanel.Sex.Male;
				this.OnChooseCareer(this.curSelectCareer);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.BindButton(this.crBtnFemale, delegate()
		{
			if (this.curSelectSex != CreateRolePanel.Sex.FeMale)
			{
				this.curSelectSex = CreateRolePanel.Sex.FeMale;
				this.OnChooseCareer(this.curSelectCareer);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.btnCreateRole = base.gameObject.FindChild<Button>("DownPanel/BtnCreateRole", this.step1);
		this.BindButton(this.btnCreateRole, new UnityAction(this.CreateRoleAndEnterGame), UIBase.ButtonAniType.shake, true, 0f, 118);
		Button backBtn = base.gameObject.FindChild<Button>("DownPanel/BackBtn", this.step1);
		// When isNewCreateRole is set, back logs the player out instead of going back to role
		// selection, and the panel is left open.
		this.BindButton(backBtn, delegate()
		{
			if (Instance.Get<GameUnity>().isNewCreateRole)
			{
				PlatformUtils.instance.Logout(string.Empty);
				return;
			}
			this.HideSelf();
			UIManager.CreatePanel<ChooseRolePanel>(true, new object[0]);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.mInputName = base.gameObject.FindChild<InputField>("RightPanel/Name", this.step1);
		// Each edit goes through SetmInputNameValue, which cuts the text to six characters and
		// writes it back into the field.
		this.mInputName.onValueChanged.AddListener(new UnityAction<string>(this.SetmInputNameValue));
		this.BindButton("RandomNameBtn", delegate()
		{
			// Rolls a name for the current sex, passing the current text, and writes the result
			// through the same six-character cap as typed input.
			CreateRolePanel.RandomNameU((int)this.curSelectSex, this.mInputName.text, new CreateRolePanel.RandomCallBack(this.SetmInputNameValue));
		}, UIBase.ButtonAniType.shake, false, false, 118);
		this.BindButton(base.gameObject.FindChild<Button>("DownPanel/EnterGameBtn", this.step1), new UnityAction(this.OnClickEnterGameBtn), UIBase.ButtonAniType.shake, true, 0f, 118);
		this.mainRoleMouseSpin = base.gameObject.FindChild<Transform>("MainRole", null);
		this.StartSpecialScreenFit();
	}

	protected override void OnOpen(params object[] showParams)
	{
		base.OnOpen(showParams);
		// The first career is picked only when the create-role camera animation calls back, so the
		// model and texts appear after the camera move.
		Instance.Get<LoginStageLoader>().CameraAnimatorCreateRole(delegate(object[] args)
		{
			this.OnChooseCareer(CreateRolePanel.Career.PoJun);
		});
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);
		// Clearing both selections here means the next open starts from None, and OnClickSex then
		// falls back to Male.
		this.curSelectSex = CreateRolePanel.Sex.None;
		this.curSelectCareer = CreateRolePanel.Career.None;
		// The loader may already be gone when the panel closes, so it is checked first.
		if (Instance.Contains<LoginStageLoader>())
		{
			Instance.Get<LoginStageLoader>().DestroyUIModel();
		}
		this.EndSpecialScreenFit();
	}

	/// <summary>
	/// Sex and career go to the loader as their enum integers, for example FeMale and XiaYin both
	/// as 2. mainRoleMouseSpin is the object passed in with them.
	/// </summary>
	private void ModelChange(CreateRolePanel.Career c, CreateRolePanel.Sex s)
	{
		if (Instance.Contains<LoginStageLoader>())
		{
			Instance.Get<LoginStageLoader>().ChangeCreateRoleModel((int)s, (int)c, this.mainRoleMouseSpin.gameObject, null);
		}
	}

	private void OnChooseCareer(CreateRolePanel.Career c)
	{
		// Turns the career into a 0-based index: PoJun 1 gives 0, XiaYin 2 gives 1, QiSha 3 gives
		// 2. The text keys and the show loop below use this index.
		int i = c - CreateRolePanel.Career.PoJun;
		this.curSelectCareer = c;
		switch (c)
		{
		case CreateRolePanel.Career.PoJun:
			// The chosen button tweens up to 1.2 times its size over 0.2 seconds. The other two
			// are set straight back to 1 with no tween.
			this.mCareerBtnList[0].DOScale(1.2f, 0.2f);
			this.mCareerBtnList[1].localScale = Vector3.one;
			this.mCareerBtnList[2].localScale = Vector3.one;
			break;
		case CreateRolePanel.Career.XiaYin:
			this.mCareerBtnList[0].localScale = Vector3.one;
			this.mCareerBtnList[1].DOScale(1.2f, 0.2f);
			this.mCareerBtnList[2].localScale = Vector3.one;
			break;
		case CreateRolePanel.Career.QiSha:
			this.mCareerBtnList[0].localScale = Vector3.one;
			this.mCareerBtnList[1].localScale = Vector3.one;
			this.mCareerBtnList[2].DOScale(1.2f, 0.2f);
			break;
		}
		// Fight style text keys run from CreateRole_Text_13 to 15 by index. For example, QiSha (i
		// = 2) reads key 15.
		this.BindText(this.textFightStyle, TextManager.GetUIString(UtilTools.StringBuilder(new object[]
		{
			"CreateRole_Text_",
			13 + i
		})));
		// Feature text keys run from CreateRole_Text_17 to 19. For example, XiaYin (i = 1) reads
		// key 18.
		this.BindText(this.textCareerFeature, TextManager.GetUIString(UtilTools.StringBuilder(new object[]
		{
			"CreateRole_Text_",
			17 + i
		})));
		// A new random name is rolled on every career or sex change, replacing any name the player
		// typed.
		CreateRolePanel.RandomNameU((int)this.curSelectSex, this.mInputName.text, new CreateRolePanel.RandomCallBack(this.SetmInputNameValue));
		this.OnClickSex();
		// Only the entry matching i is shown among the name images, ability panels and Select
		// markers. The other two are hidden.
		for (int j = 0; j < 3; j++)
		{
			this.imageCareer[j].SetActive(i == j);
			this.careerAbilitys[j].SetActive(i == j);
			base.gameObject.FindChild("Select", this.mCareerBtnList[j].gameObject).SetActive(i == j);
		}
	}

	private void OnClickSex()
	{
		// Sex is still None on the first selection after opening, so it defaults to Male before
		// the model is built.
		if (this.curSelectSex == CreateRolePanel.Sex.None)
		{
			this.curSelectSex = CreateRolePanel.Sex.Male;
		}
		this.ModelChange(this.curSelectCareer, this.curSelectSex);
		// On each sex button, Text1 and Choosed are shown when that button's sex is selected, and
		// Text is shown when the other sex is.
		base.gameObject.FindChild("Text1", this.crBtnMale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.Male);
		base.gameObject.FindChild("Text", this.crBtnMale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.FeMale);
		base.gameObject.FindChild("Choosed", this.crBtnMale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.Male);
		base.gameObject.FindChild("Text1", this.crBtnFemale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.FeMale);
		base.gameObject.FindChild("Text", this.crBtnFemale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.Male);
		base.gameObject.FindChild("Choosed", this.crBtnFemale.gameObject).SetActive(this.curSelectSex == CreateRolePanel.Sex.FeMale);
	}

	private void SetmInputNameValue(string _name)
	{
		// The equality check ends the feedback loop. Writing mInputName.text fires onValueChanged
		// again, but the value now equals curRoleName, so nothing more happens.
		if (this.curRoleName != _name)
		{
			// Names longer than six characters are cut. For example, "ABCDEFGH" is stored and
			// shown as "ABCDEF".
			if (_name.Length > 6)
			{
				this.curRoleName = _name.Substring(0, 6);
			}
			else
			{
				this.curRoleName = _name;
			}
			this.mInputName.text = this.curRoleName;
		}
	}

	private void CreateRoleAndEnterGame()
	{
		string roleName = this.curRoleName;
		// An empty name stops the request and shows a tips prompt on layer 3. OK closes it through
		// OnPromptTypeOk.
		if (roleName.Length == 0)
		{
			PromptType data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
			data.layer = 3;
			data.title = TextManager.GetUIString("UI_Tips");
			data.content = TextManager.GetString("CreateRole_EnterName");
			data.style = PromptType.Style.OK;
			data.callback_ok = new PromptType.CallFunction(this.OnPromptTypeOk);
			UIManager.CreatePanel<SystemPrompt>(true, new object[]
			{
				data
			});
			return;
		}
		int roleCount = Instance.Get<Game>().GetCore().GetRoleCount();
		// At most four role slots are used, numbered 0 to 3, so a full account returns without any
		// prompt.
		if (roleCount == 4)
		{
			return;
		}
		// Collects the slot index each existing role holds, for the search below.
		int[] usedSlots = new int[roleCount];
		for (int i = 0; i < roleCount; i++)
		{
			usedSlots[i] = Instance.Get<Game>().GetCore().GetRole(i).getRoleIndex();
		}
		int freeSlot = -1;
		// Pick the lowest slot in 0 to 3 that no existing role holds. For example, with roles in
		// slots 0 and 2, freeSlot becomes 1.
		for (int j = 0; j < 4; j++)
		{
			bool slotTaken = false;
			for (int k = 0; k < roleCount; k++)
			{
				if (j == usedSlots[k])
				{
					slotTaken = true;
					break;
				}
			}
			if (!slotTaken)
			{
				freeSlot = j;
				break;
			}
		}
		if (freeSlot < 0)
		{
			return;
		}
		// A name that contains filtered words is refused locally, and nothing is sent to the
		// server.
		if (FilterManager.IsContainFilterWords(roleName))
		{
			PromptType namePrompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
			namePrompt.layer = 3;
			namePrompt.title = TextManager.GetUIString("UI_Tips");
			namePrompt.content = TextManager.GetString("CreateRole_RoleNameError");
			namePrompt.style = PromptType.Style.OK;
			namePrompt.callback_ok = new PromptType.CallFunction(this.OnPromptTypeOk);
			UIManager.CreatePanel<SystemPrompt>(true, new object[]
			{
				namePrompt
			});
			return;
		}
		// The login log records the name only when Config.useLoginLog is set.
		if (Config.useLoginLog)
		{
			Dictionary<string, string> logParams = new Dictionary<string, string>();
			logParams.Add("RoleName", roleName);
			LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_create_role_begin, logParams, false, false, true);
		}
		// Sends the free slot, the name, the career and the sex as enum integers, plus 0 as the
		// last argument. A false return means the request could not be sent, and the player sees
		// the CantProcessRequest prompt.
		if (!Instance.Get<Game>().GetCore().GetMainRequester().OnCreateRole(freeSlot, roleName, (int)this.curSelectCareer, (int)this.curSelectSex, 0))
		{
			PromptType failPrompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
			failPrompt.layer = 3;
			failPrompt.title = TextManager.GetUIString("UI_Tips");
			failPrompt.content = TextManager.GetString("CantProcessRequest");
			failPrompt.style = PromptType.Style.OK;
			failPrompt.callback_ok = new PromptType.CallFunction(this.OnPromptTypeOk);
			UIManager.CreatePanel<SystemPrompt>(true, new object[]
			{
				failPrompt
			});
		}
		else
		{
			// On a successful send, the login logic is marked for a new role and told to enter the
			// chosen role automatically. The name is also saved in Config.
			LogicLogin logicLogin = (LogicLogin)Instance.Get<Game>().GetLogic(EmLogicType.EM_LOGIC_TYPE_LOGIN);
			logicLogin.IsNewRoleEntry = true;
			logicLogin.SelectedRole = roleName;
			logicLogin.IsAutoEntrySelectedRole = true;
			Config.isNorLogin = true;
			Config.isChangeRole = true;
			Config.SaveRoleName(roleName);
		}
	}

	private void OnPromptTypeOk(PromptType data = null)
	{
		// Hides the system prompt only if one is open, so a second call does nothing.
		if (UIManager.HasPanel<SystemPrompt>())
		{
			UIManager.HidePanel(UIManager.GetPanelScript<SystemPrompt>(), true);
		}
	}

	private void OnClickEnterGameBtn()
	{
		// The role chosen is the name in the input field, not a role picked from a list.
		string selectedRole = this.curRoleName;
		if (!Instance.Get<Game>().GetCore().GetMainRequester().OnChooseRole(selectedRole))
		{
			PromptType data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
			// This failure prompt uses layer 5, while the prompts in CreateRoleAndEnterGame use
			// layer 3.
			data.layer = 5;
			data.title = TextManager.GetUIString("UI_Tips");
			data.content = TextManager.GetString("ChooseRole_SendRoleFailed");
			data.style = PromptType.Style.OK;
			data.callback_ok = new PromptType.CallFunction(this.OnPromptTypeOk);
			UIManager.CreatePanel<SystemPrompt>(true, new object[]
			{
				data
			});
		}
		else
		{
			LogicLogin logicLogin = (LogicLogin)Instance.Get<Game>().GetLogic(EmLogicType.EM_LOGIC_TYPE_LOGIN);
			logicLogin.SelectedRole = selectedRole;
			logicLogin.IsAutoEntrySelectedRole = true;
			// This panel closes only when the choose request is sent successfully. On failure it
			// stays open under the prompt.
			UIManager.HidePanel(this, true);
			Config.SaveRoleName(selectedRole);
		}
	}

	/// <summary>
	/// Static, so other panels can roll names as well. The callback is optional, and with null the
	/// rolled name is dropped.
	/// </summary>
	public static void RandomNameU(int iSex, string strName, CreateRolePanel.RandomCallBack onCallBack)
	{
		string obj = TemplateManager.GetTemplateData<RandomNameData>().RandomNameU(iSex, strName);
		if (onCallBack != null)
		{
			onCallBack(obj);
		}
	}

	private void StartSpecialScreenFit()
	{
	}

	private void EndSpecialScreenFit()
	{
	}

	/// <summary>
	/// Values start at 1: Male 1, FeMale 2, None 3. These integers are what the model loader and
	/// OnCreateRole receive.
	/// </summary>
	private enum Sex
	{
		Male = 1,
		FeMale,
		None
	}

	/// <summary>
	/// PoJun 1, XiaYin 2, QiSha 3, None 4. OnChooseCareer turns them into indexes by subtracting
	/// PoJun.
	/// </summary>
	private enum Career
	{
		PoJun = 1,
		XiaYin,
		QiSha,
		None
	}

	/// <summary>
	/// Defaults are Career 0, Sex 1 (the same integer as Sex.Male), Camp 1 and an empty Name.
	/// </summary>
	public class CreateRoleInfo
	{
		public int Career = 0;

		public int Sex = 1;

		public int Camp = 1;

		public string Name = string.Empty;
	}

	/// <summary>
	/// Receives a rolled name. In this panel it is always SetmInputNameValue, so the six-character
	/// cap applies.
	/// </summary>
	public delegate void RandomCallBack(string strNewName);
}
