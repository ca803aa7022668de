/// <summary>
/// Enumerations for character roles, equipment slots, moods, races, tale types, tavern skills and
/// tavern turn states, plus two delegate types, one taking a string, one taking nothing.
/// </summary>
public enum CHARACTER_ROLE
{
	MAIN_CHARACTER,
	RECRUITABLE,
	TAVERN
}

public enum EQUIP_SLOT
{
	CONSUMABLE,
	HEAD,
	BODY,
	HOOVES,
	WEAPON,
}

public enum MOOD
{
	BRAVE,
	CALM,
	CAREFUL,
	CHEERFUL,
}

public delegate void ModalString(string s); 
public delegate void ModalVoid();

public enum RACE {
	EARTHBOUND,
	PEGASUS,
	UNICORN
}

public enum TALE_TYPE
{
	CRIT_SUCCESS,
	CRIT_FAIL,
	CLEARED_CHALLENGE,
	HELPED
}

public enum TAVERN_SKILL {
	HEAL,
	TEACH,
	MUSIC,
	RUMOR
}

public enum TAVERN_STATE
{
	PLAYER_TURN,
	BOASTING
}
