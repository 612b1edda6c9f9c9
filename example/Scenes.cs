// The host's part of scene loading: places the game's own scripts that the code expects in each scene (no layout).
using UnityEngine;

public static class Scenes
{
	// Called by the engine stand-in whenever Application.LoadLevel/LoadLevelAsync switches scenes.
	public static void Place(string sceneName)
	{
		switch (sceneName)
		{
			case "PlatformLogin":
				PlatformLogin();
				break;
			case "ADSceen":
				new GameObject("ADSceen").AddComponent<ADSceenControl>();
				break;
			case "Preload":
				Preload();
				break;
			case "StartPage":
				StartPage();
				break;
		}
	}

	static void PlatformLogin()
	{
		new GameObject("Camera2D");
		GameObject managers = new GameObject("GameManager");
		managers.AddComponent<VersionMgr>();
		managers.AddComponent<DownloadMgr>();
		managers.AddComponent<MuseControler>();
		managers.AddComponent<FaceBookMgr>();
		managers.AddComponent<SceneControler>();
		managers.AddComponent<LoadDataUIMgr>();
		managers.AddComponent<SceneParticleMgr>();
		managers.AddComponent<SkillMgr>();
		managers.AddComponent<MusicMgr>();
		managers.AddComponent<BugReportUI>();
		managers.AddComponent<InputMgr>();
		new GameObject("PlatformLoginControl").AddComponent<PlatformLoginControl>();
	}

	static void Preload()
	{
		new GameObject("Preload").AddComponent<Preload>();
		GameObject holder = new GameObject("LoadDataUI");
		holder.SetActive(false);
		LoadDataUI ui = holder.AddComponent<LoadDataUI>();
		ui.LoadingTxt = Label(ui.gameObject, "LoadingTxt");
		ui.ProgressWord = Label(ui.gameObject, "ProgressWord");
		ui.ProgressDesc = Label(ui.gameObject, "ProgressDesc");
		ui.ImgDesc = Label(ui.gameObject, "ImgDesc");
		ui.ImgDesc.font = new GameObject("Font").AddComponent<UIFont>();
		ui.ProgressUI = Child(ui.gameObject, "ProgressUI").AddComponent<UIFilledSprite>();
		ui.ImgTexture = Child(ui.gameObject, "ImgTexture").AddComponent<UITexture>();
		ui.Grid = Child(ui.gameObject, "Grid").AddComponent<UIGrid>();
		holder.SetActive(true);
	}

	static void StartPage()
	{
		new GameObject("Camera2D");
		GameObject holder = new GameObject("FristPage");
		holder.SetActive(false);
		FristPage page = holder.AddComponent<FristPage>();
		page.TapToStart = Child(holder, "TapToStart");
		page.TapToStart.AddComponent<UILabel>();
		holder.SetActive(true);
	}

	// What a prefab the game loads holds (EngineHost.OnAssetLoad): the message box's labels and buttons (MessageUIMgr).
	public static void Asset(string name, GameObject prefab)
	{
		if (name == "LoadingGameObject")
		{
			Label(prefab, "MessageUITitle");
			Label(prefab, "MessageUIText");
			foreach (string button in new[] { "ButtonYes", "ButtonNo", "ButtonYesOnly" })
			{
				Child(prefab, button);
			}
		}
	}

	// Scene objects get their fields before Awake, as a scene file gives them: build inactive, then switch on.
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}
}
