// The host's part for the "Main" level: builds what the Unity scene would hold, the camera carrying
// Camera, CameraSettings, AndroidHelper and Main, and blank placeholders for the objects and prefabs
// that Main's code takes from the scene, each with only the components the code uses. No art, no
// layout.
using System.Collections.Generic;
using UnityEngine;

public static class MainScene
{
	/// <summary>The texture every placeholder's material shows; its name picks the atlas frame
	/// list under Resources/Text/Atlases.</summary>
	static Material atlas;
	/// <summary>An inactive root, so that prefab placeholders get no messages until instantiated.</summary>
	static GameObject prefabs;
	/// <summary>The scene's root objects are made inactive and woken together once every reference
	/// is set, as a scene load does.</summary>
	static List<GameObject> scene;

	public static Main Build()
	{
		atlas = new Material { name = "atlas", mainTexture = new Texture2D(256, 256) { name = "atlas" } };
		// The project's physics settings: the docked balls do not collide with the fired one.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("DockBubble"), LayerMask.NameToLayer("Bubble"));
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		scene = new List<GameObject>();

		GameObject cameraObject = Empty("Main Camera", null, new Vector3(0, 20, 0));
		cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<CameraSettings>();
		cameraObject.AddComponent<AndroidHelper>();
		Main main = cameraObject.AddComponent<Main>();

		main.managerParent = new GameObject("Managers");
		main.bubbleParent = new GameObject("Bubbles");
		// The bottom edge of the game view, just below the launcher.
		main.GO_CameraAlignment = Empty("CameraAlignment", null, new Vector3(0, 0, -42));
		main.primedParent = Empty("PrimedParent", null, new Vector3(0, -20, -38));
		main.nextParent = Empty("NextParent", null, new Vector3(-10, -20, -40));
		// The swap control over the next ball: a touch on it swaps the active and the next ball.
		Empty("Swap", main.nextParent, new Vector3(-10, -15, -40)).AddComponent<BoxCollider>().size = new Vector3(5, 1, 5);
		main.group_Game = new GameObject("Group_Game");
		main.group_Game.SetActive(false);
		main.GO_ProgressionGraphic = Empty("ProgressionGraphic", main.group_Game, Vector3.zero);
		main.GO_Background = Sprite("MainBackground", null);
		main.GO_Background.AddComponent<AudioSource>();
		main.menuMaterial = new Material(atlas) { name = "menu" };
		main.gameMaterial = new Material(atlas) { name = "game" };
		main.fadePanel = Sprite("Fade Panel", null);
		main.fadePanel.AddComponent<BoxCollider>();
		main.freezeBg = Sprite("FreezeBg", main.group_Game);
		main.shine = Sprite("Shine", main.group_Game);
		main.shine.transform.position = new Vector3(0, -20, -45);
		main.fireArrow = Sprite("FireArrow", main.primedParent);
		main.glass = Sprite("Glass", main.group_Game);
		main.glass.AddComponent<AudioSource>();
		main.glass.AddComponent<Animation>();
		main.barrier = Sprite("Barrier", main.group_Game);
		main.barrier.AddComponent<Animation>();
		main.MT_GameBottom = Sprite("GameBottom", main.group_Game).GetComponent<MaterialTexture>();
		main.MT_FrameLeft = Sprite("FrameLeft", main.group_Game).GetComponent<MaterialTexture>();
		main.MT_FrameRight = Sprite("FrameRight", main.group_Game).GetComponent<MaterialTexture>();
		main.leftWall = Wall("LeftWall", new Vector3(-26, -20, 10), new Vector3(2, 40, 200));
		main.rightWall = Wall("RightWall", new Vector3(26, -20, 10), new Vector3(2, 40, 200));
		Wall("Top", new Vector3(0, -20, 44), new Vector3(60, 40, 2));

		main.bubblePrefab = BubblePrefab();
		main.droppingBubblePrefab = Sprite("DroppingBubble", prefabs);
		main.droppingBubblePrefab.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY;
		main.droppingBubblePrefab.AddComponent<DroppingBubbleScript>();
		main.explosionPrefab = PopPrefab("Explosion", prefabs);
		main.bombExplosion = Sprite("BombExplosion", main.group_Game);
		main.bombExplosion.AddComponent<BombExplosionScript>();
		main.group_GetReady = GetReady();
		main.dotReflection = DotReflection();
		main.confettiEmitter = new GameObject("ConfettiEmitter").AddComponent<ConfettiEmitter>();
		main.labels = new LabelScript[] { Label() };
		main.audioSources = new AudioSource[] { new GameObject("Sounds").AddComponent<AudioSource>() };
		// The clip whose length the game-over count reads; the other sounds play only when set.
		main.AC_TickClock = new AudioClip { name = "TickClock" };
		main.GameItemMeshFile = new TextAsset(Quads(44));
		main.PopupMeshFile = new TextAsset(Quads(18));
		main.GameItemAtlasMaterial = new Material(atlas);
		main.PopupAtlasMaterial = new Material(atlas);
		// The boost tabs stand in a column on the right of the launcher, over the balls' plane.
		float z = -36;
		foreach (PowerupType type in new PowerupType[] { PowerupType.Bomb, PowerupType.Freeze, PowerupType.Shield, PowerupType.Rainbow })
		{
			main.powerupTabs.Add(PowerupTab(type, main.group_Game, new Vector3(22, -15, z)));
			z += 6;
		}

		foreach (GameObject go in scene)
		{
			go.SetActive(true);
		}
		return main;
	}

	/// <summary>The OBJ texts of the atlas meshes, joined by '|': blank quads, as many as the
	/// highest index the code reads (GameItemMeshArray[43], PopupMeshes[17]) needs.</summary>
	static string Quads(int count)
	{
		const string quad = "v -0.5 0 -0.5\nv 0.5 0 -0.5\nv 0.5 0 0.5\nv -0.5 0 0.5\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nf 1/1 2/2 3/3 4/4\n";
		string[] quads = new string[count];
		for (int i = 0; i < count; i++) { quads[i] = quad; }
		return string.Join("|", quads);
	}

	static GameObject Empty(string name, GameObject parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		else
		{
			go.SetActive(false);
			scene.Add(go);
		}
		go.transform.position = position;
		return go;
	}

	/// <summary>A quad showing a frame of the atlas.</summary>
	static GameObject Sprite(string name, GameObject parent)
	{
		GameObject go = Empty(name, parent, Vector3.zero);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = atlas;
		go.AddComponent<MaterialTexture>();
		return go;
	}

	static GameObject Wall(string name, Vector3 position, Vector3 size)
	{
		GameObject wall = Empty(name, null, position);
		wall.AddComponent<BoxCollider>().size = size;
		return wall;
	}

	static GameObject Text(string name, GameObject parent)
	{
		GameObject go = Empty(name, parent, Vector3.zero);
		go.AddComponent<TextMesh>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Animation>();
		return go;
	}

	static GameObject PopPrefab(string name, GameObject parent)
	{
		GameObject pop = Sprite(name, parent);
		pop.AddComponent<BubblePop>().scoreText = Text("Score", pop);
		return pop;
	}

	static GameObject BubblePrefab()
	{
		GameObject bubble = Sprite("Bubble", prefabs);
		bubble.AddComponent<SphereCollider>();
		Rigidbody body = bubble.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.constraints = RigidbodyConstraints.FreezePositionY;
		bubble.AddComponent<Animation>();
		BubbleScript script = bubble.AddComponent<BubbleScript>();
		script.powerup = PowerupType.NONE;
		script.flare = Sprite("Flare", bubble);
		script.popExplosion = PopPrefab("Pop", bubble);
		return bubble;
	}

	static GameObject GetReady()
	{
		GameObject group = Empty("GetReady", null, Vector3.zero);
		group.AddComponent<AudioSource>();
		GetReadyScript script = group.AddComponent<GetReadyScript>();
		script.readyPlane = Sprite("GetReadyPlane", group);
		script.readyPlane.AddComponent<AudioSource>();
		script.readyPlane.AddComponent<Animation>();
		script.readyBurst = Sprite("ReadyBurst", group);
		script.readyBurst.AddComponent<Animation>();
		return group;
	}

	static RaycastReflection DotReflection()
	{
		// The aim line lies just above the balls.
		GameObject dots = Empty("DotReflection", null, new Vector3(0, -19, -38));
		RaycastReflection reflection = dots.AddComponent<RaycastReflection>();
		reflection.GO_DotParent = Empty("Dots", dots, new Vector3(0, -19, -38));
		reflection.distanceBetweenDots = 2f;
		reflection.dotPrefab = Sprite("Dot", prefabs);
		reflection.reflectionPrefab = Sprite("ReflectionDot", prefabs);
		reflection.dotPrefab.GetComponent<MaterialTexture>().assetName = "beam_dot_red";
		reflection.reflectionPrefab.GetComponent<MaterialTexture>().assetName = "beam_dot_red";
		return reflection;
	}

	static LabelScript Label()
	{
		GameObject label = Empty("Label", null, Vector3.zero);
		label.AddComponent<Animation>().clip = new AnimationClip { name = "LabelIn" };
		Sprite("LabelArt", label);
		Text("LabelText", label);
		return label.AddComponent<LabelScript>();
	}

	static PowerupTabScript PowerupTab(PowerupType type, GameObject parent, Vector3 position)
	{
		GameObject tab = Sprite("BTN_Powerup_Game_" + type, parent);
		tab.transform.position = position;
		tab.AddComponent<BoxCollider>().size = new Vector3(5, 1, 5);
		tab.tag = "GameButton";
		PowerupTabScript script = tab.AddComponent<PowerupTabScript>();
		script.type = type;
		script.MT_Main = Sprite("Icon", tab).GetComponent<MaterialTexture>();
		script.GO_Locked = Empty("Locked", tab, Vector3.zero);
		script.GO_Unlocked = Empty("Unlocked", tab, Vector3.zero);
		script.GO_Active = Empty("Active", tab, Vector3.zero);
		script.GO_Empty = Empty("Empty", tab, Vector3.zero);
		script.GO_Full = Empty("Full", tab, Vector3.zero);
		script.GO_Info = Empty("Info", tab, Vector3.zero);
		script.GO_Info.AddComponent<Animation>();
		script.L_Amounts.Add(Text("Amount", tab).GetComponent<TextMesh>());
		script.L_Levels.Add(Text("Level", tab).GetComponent<TextMesh>());
		return script;
	}
}
