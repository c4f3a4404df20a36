/*
 * Binds the game's services into the Zenject container. UserSettings, PlayerProfiles,
 * CacheSceneLevels, BonusPuzzles and InAppPurchaseManager are created by the container as one
 * shared instance each. The serialized scene components are bound as the instances themselves, so
 * [Inject] fields elsewhere receive them.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.IAP;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Game
{
	public class GameInstaller : MonoInstaller
	{
		[SerializeField] private GameManager gameManager;
		[SerializeField] private ViewManager viewManager;
		[SerializeField] private SfxPlayer sfxPlayer;
		[SerializeField] private MusicPlayer musicPlayer;
		[SerializeField] private ScoreFloatManager scoreFloatManager;

		public override void InstallBindings()
		{
			Container.Bind<UserSettings>().AsSingle();
			Container.Bind<PlayerProfiles>().AsSingle();
			Container.Bind<CacheSceneLevels>().AsSingle();
			Container.Bind<BonusPuzzles>().AsSingle();
			Container.Bind<InAppPurchaseManager>().AsSingle();
			Container.BindInstance(gameManager);
			Container.BindInstance(viewManager);
			Container.BindInstance(sfxPlayer);
			Container.BindInstance(musicPlayer);
			Container.BindInstance(scoreFloatManager);
		}
	}
}
