/// <summary>
/// Holds the managers that live through scene loads; each one registers itself here in Awake.
/// </summary>
public class Toolbox : Singleton<Toolbox>
{
	public StatePersister statePersister;
	public SoundManager soundManager;
	public PowerupsManager powerupsManager;
	public ParseManager parseManager;
	public InAppManager inAppManager;
	public GameCenterManager gameCenterManager;
}
