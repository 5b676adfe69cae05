/// <summary>
/// Game modes; collectActions switches to Dialogue when starting a conversation.
/// </summary>
public enum ePlaymode
{
	MainMenu=0,
	InGameMenu,
	Playing,
	NoKeyPress,
	Dialogue,
	PlayerSelect,
	Loading,
	GameOver,
}
