using UnityEngine;
using Zenject;

/// <summary>
/// Binds the data, the player's state, the scene's objects, the two pools and the prefabs that the
/// container copies on each resolve.
/// </summary>
public class GameInstaller : MonoInstaller
{
	public WorldController World;
	public RainController Rain;
	public SoundManager Sound;
	public PopupController Popup;
	public ObjectCollection Objects;

	public GameObject CityPrefab;
	public GameObject LandTilePrefab;
	public GameObject WorldObjectPrefab;
	public GameObject TrainCardPrefab;
	public GameObject TrainParamPrefab;

	public override void InstallBindings ()
	{
		// Cities and trains are parsed once from the cities and trains text assets in Resources; a
		// missing asset makes Resources.Load give null and .text throw.
		Container.BindInstance (JsonUtility.FromJson<CitiesCollection> (Resources.Load<TextAsset> ("cities").text));
		Container.BindInstance (JsonUtility.FromJson<TrainsCollection> (Resources.Load<TextAsset> ("trains").text));
		Container.Bind<IDataManager> ().To<PlayerPrefsDataManager> ().AsSingle ();
		Container.Bind<IStaticDataManager> ().To<StaticDataManager> ().AsSingle ();
		Container.Bind<PlayerData> ().AsSingle ();

		Container.BindInstance (World);
		Container.BindInstance (Rain);
		Container.BindInstance (Sound);
		Container.BindInstance (Popup);
		Container.BindInstance (Objects);

		// One pool of each kind, shared by everything that injects it.
		Container.Bind<GOStack<LandTileController>> ().AsSingle ();
		Container.Bind<GOStack<WorldObjectController>> ().AsSingle ();

		// Not AsSingle, so each resolve instantiates a new copy of the prefab.
		Container.Bind<CityInfoController> ().FromComponentInNewPrefab (CityPrefab);
		Container.Bind<LandTileController> ().FromComponentInNewPrefab (LandTilePrefab);
		Container.Bind<WorldObjectController> ().FromComponentInNewPrefab (WorldObjectPrefab);
		Container.Bind<TrainInfoController> ().FromComponentInNewPrefab (TrainCardPrefab);
		Container.Bind<TrainParamController> ().FromComponentInNewPrefab (TrainParamPrefab);
	}
}
