// Builds in code what the engine would load from the game's scene: the objects of each screen with
// their fields, the prefabs under an inactive root, blank placeholder art, and the SceneContext.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public static class Scene
{
	/// <summary>
	/// Each root paired with the active state it should get; every root is built inactive, so no
	/// component awakes before the whole scene is wired.
	/// </summary>
	static readonly List<(GameObject root, bool active)> _roots = new List<(GameObject, bool)> ();

	/// <summary>Forgets the previous scene, builds a new one and loads it (the SceneContext first), then runs its first frames.</summary>
	public static void Load ()
	{
		// Clears every object, pending Invoke, coroutine, tween and stored PlayerPrefs value, so
		// each Load starts from a blank game state.
		Engine.Reset ();
		_roots.Clear ();
		Build ();
		// Activated in creation order, so the SceneContext root, added first in Build, wakes
		// before every other root.
		_roots.ForEach (r => r.root.SetActive (r.active));
		// 0.1 s at the 0.02 s frame time is five frames.
		Engine.Run (0.1f);
	}

	static GameObject Root (string name, bool active = true)
	{
		var go = new GameObject (name);
		// An inactive root keeps AddComponent from running Awake on the components added below it.
		go.SetActive (false);
		_roots.Add ((go, active));
		return go;
	}

	static GameObject Child (string name, GameObject parent, bool active = true)
	{
		var go = new GameObject (name);
		// Parented before SetActive, so a child of an inactive root stays asleep until that root
		// is activated.
		go.transform.SetParent (parent.transform);
		go.SetActive (active);
		return go;
	}

	static T Add<T> (string name, GameObject parent, bool active = true) where T : Component, new() => Child (name, parent, active).AddComponent<T> ();

	static TextCounterView Counter (string name, GameObject parent)
	{
		GameObject go = Child (name, parent);
		go.AddComponent<Text> ();
		return go.AddComponent<TextCounterView> ();
	}

	static ResultLine Line (string name, GameObject parent, bool withCounter = true)
	{
		ResultLine line = Add<ResultLine> (name, parent);
		// Claim lines are built without a Value counter.
		if (withCounter) {
			Counter ("Value", line.gameObject);
		}
		return line;
	}

	/// <summary>
	/// Fills a non-public instance field by name; a renamed field makes GetField give null, and
	/// this then throws NullReferenceException.
	/// </summary>
	static void Set (object target, string field, object value) =>
		target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue (target, value);

	static void Build ()
	{
		GameObject context = Root ("SceneContext");
		GameInstaller installer = context.AddComponent<GameInstaller> ();
		// The installer lives on the SceneContext's own object and is listed in its Installers, so
		// its bindings apply to this scene.
		context.AddComponent<SceneContext> ().Installers.Add (installer);

		GameObject canvas = Root ("Canvas");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (1080, 1920);

		MapController map = Add<MapController> ("Map", canvas);
		var mapRect = (RectTransform)map.transform;
		mapRect.sizeDelta = new Vector2 (1080, 1920);
		// With a zero pivot and Content at y 960, Content starts at half of the 1920 height.
		mapRect.pivot = Vector2.zero;
		map.Content = (RectTransform)Child ("Content", map.gameObject).transform;
		map.Content.localPosition = new Vector3 (0, 960);
		map.WaysParent = Child ("Ways", map.Content.gameObject).transform;
		GameObject garageButton = Child ("GarageButton", map.gameObject);
		garageButton.AddComponent<Image> ();
		garageButton.AddComponent<Button> ();
		garageButton.AddComponent<ResizeableButton> ();
		garageButton.AddComponent<TrainButton> ();

		CabinController cabin = Add<CabinController> ("Cabin", canvas);
		cabin.AllPassengersText = Counter ("OnBoard", cabin.gameObject);
		// Boarding sets this counter every half second, so it counts up in less.
		cabin.AllPassengersText.TimeToSet = 0.4f;
		cabin.PassengersText = Counter ("Delivered", cabin.gameObject);
		cabin.InfoText = Add<Text> ("Info", cabin.gameObject);
		cabin.MessageText = Add<Text> ("Message", cabin.gameObject);
		cabin.DistanceText = Add<Text> ("Distance", cabin.gameObject);
		// Inactive until ShowStopSign.
		cabin.StopSign = Add<Image> ("StopSign", cabin.gameObject, false).gameObject;
		cabin.StopSign.AddComponent<StopAnimation> ();
		cabin.DoorsOpened = Child ("DoorsOpened", cabin.gameObject, false);
		cabin.DoorsClosed = Child ("DoorsClosed", cabin.gameObject);
		cabin.DoorHint = Child ("DoorHint", cabin.gameObject, false);
		cabin.HandlerHint = Child ("HandlerHint", cabin.gameObject, false);

		// Results and Garage start hidden, so the map is the first screen shown.
		ResultsController results = Add<ResultsController> ("Results", canvas, false);
		GameObject left = Child ("Left", results.gameObject);
		results.PassengersCount = Line ("Passengers", left);
		results.PassedStationsCount = Line ("Stations", left);
		results.RewardCount = Line ("Reward", left);
		results.ClaimButton = Line ("Claim", left, false);
		results.ClaimButton1 = Line ("Claim1", left, false);
		results.RightPane = Child ("Right", results.gameObject);
		// The right pane reuses the left pane's child names under its own parent.
		results.PassengersCountRight = Line ("Passengers", results.RightPane);
		results.PassedStationsCountRight = Line ("Stations", results.RightPane);
		results.RewardCountRight = Line ("Reward", results.RightPane);
		results.ClaimButtonRight = Line ("Claim", results.RightPane, false);
		results.ButtonGray = Child ("ButtonGray", results.gameObject);
		results.ButtonGreen = Child ("ButtonGreen", results.gameObject);
		results.Experience = Counter ("Experience", results.gameObject);

		GameObject garage = Child ("Garage", canvas, false);

		PopupController popup = Add<PopupController> ("Popup", canvas);
		popup.Background = Add<Image> ("Background", popup.gameObject);
		popup.Panel = (RectTransform)Child ("Panel", popup.gameObject).transform;
		popup.Message = Add<Text> ("Message", popup.Panel.gameObject);
		popup.CancelButton = Child ("Cancel", popup.Panel.gameObject);

		GameController game = Root ("Game").AddComponent<GameController> ();
		game.Map = map;
		game.Cabin = cabin;
		game.Results = results;
		game.Garage = garage;
		game.TrainCards = Child ("Trains", garage).transform;
		game.TrainParams = Child ("Params", garage).transform;
		game.Train = Root ("Train").AddComponent<TrainController> ();

		installer.World = Root ("World").AddComponent<WorldController> ();
		installer.Rain = Root ("Rain").AddComponent<RainController> ();
		installer.Sound = Root ("Sound").AddComponent<SoundManager> ();
		installer.Popup = popup;

		GameObject zombie = Root ("Zombie");
		ZombieController zombieController = zombie.AddComponent<ZombieController> ();
		// These private fields are set by name, so renaming them in ZombieController breaks Load.
		Set (zombieController, "animator", zombie.AddComponent<Animator> ());
		Set (zombieController, "rigidbody", zombie.AddComponent<Rigidbody> ());
		Set (zombieController, "speedMove", 1f);
		Set (zombieController, "rotationSpeed", 5f);
		GameObject camera = Root ("MainCamera");
		// Given the MainCamera tag, so a lookup by that tag finds this object.
		camera.tag = "MainCamera";
		camera.AddComponent<Collider> ();

		// Stays inactive, so the templates below never wake or update; their own active flag is
		// on, so copies made from them come out active.
		GameObject prefabs = Root ("Prefabs", false);
		GameObject way = Child ("Way", prefabs);
		WayController wayController = way.AddComponent<WayController> ();
		wayController.Normal = Child ("Normal", way);
		wayController.Arrow = Child ("Arrow", way);

		GameObject city = Child ("CityNode", prefabs);
		CityInfoController cityController = city.AddComponent<CityInfoController> ();
		cityController.Title = Add<Text> ("Title", city);
		cityController.CurrentMark = Child ("Current", city);
		cityController.SelectedMark = Child ("Selected", city);
		cityController.LockedMark = Child ("Locked", city);
		cityController.WayPrefab = wayController;
		installer.CityPrefab = city;

		GameObject tile = Child ("LandTile", prefabs);
		tile.AddComponent<LandTileController> ().Walls = new [] { Child ("Wall1", tile), Child ("Wall2", tile) };
		installer.LandTilePrefab = tile;

		GameObject piece = Child ("Piece", prefabs);
		piece.AddComponent<WorldObjectController> ().MainRenderer = piece.AddComponent<SpriteRenderer> ();
		installer.WorldObjectPrefab = piece;

		ObjectCollection objects = Root ("Objects").AddComponent<ObjectCollection> ();
		objects.Objects = new List<WorldObject> { new WorldObject { MainSprite = new Sprite { name = "Tree" } }, new WorldObject { MainSprite = new Sprite { name = "Bush" } } };
		objects.PrefabObjects = new List<WorldObject> { new WorldObject { MainPrefab = Child ("House", prefabs) } };
		// Three station templates, named Station1 to Station3.
		objects.Stations = new GameObject [3];
		for (int i = 0; i < objects.Stations.Length; i++) {
			GameObject station = objects.Stations [i] = Child ("Station" + (i + 1), prefabs);
			StationController stationController = station.AddComponent<StationController> ();
			stationController.GreenZone = Child ("GreenZone", station);
			stationController.Lighter = Child ("Lighter", station);
		}
		installer.Objects = objects;

		GameObject card = Child ("TrainCard", prefabs);
		TrainInfoController cardController = card.AddComponent<TrainInfoController> ();
		cardController.Engine = Add<Text> ("Engine", card);
		cardController.Stop = Add<Text> ("Stop", card);
		cardController.Brake = Add<Text> ("Brake", card);
		cardController.Wagon = Add<Text> ("Wagon", card);
		cardController.Capacity = Add<Text> ("Capacity", card);
		cardController.PriceLabel = Child ("PriceLabel", card);
		// Price sits under PriceLabel, so hiding the label hides the price too.
		cardController.Price = Add<Text> ("Price", cardController.PriceLabel);
		cardController.TrainLogo = Add<Image> ("Logo", card);
		cardController.LockIconMoney = Child ("LockIconMoney", card);
		cardController.SecondLockImage = Child ("SecondLockImage", card);
		cardController.SecondTrainVideoLock = Child ("VideoLock", card);
		cardController.MarkIcon = Child ("Mark", card);
		installer.TrainCardPrefab = card;

		GameObject row = Child ("ParamRow", prefabs);
		TrainParamController rowController = row.AddComponent<TrainParamController> ();
		rowController.Label = Add<Text> ("Label", row);
		rowController.Value = Add<Text> ("Value", row);
		rowController.ValueBar = Add<Image> ("Bar", row);
		rowController.Price = Add<Text> ("Price", row);
		rowController.UpgradeButton = Add<Button> ("Upgrade", row).gameObject;
		rowController.UpgradeByVideoButton = Child ("UpgradeByVideo", row);
		rowController.BonusButton = Child ("Bonus", row);
		rowController.BonusText = Add<Text> ("Text", rowController.BonusButton);
		installer.TrainParamPrefab = row;
	}
}
