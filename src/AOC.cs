/*
 * Declares plain data holders for aspects, characters and zones. The only code that runs is the
 * character constructor, which creates two empty dictionaries.
 */
using System.Collections.Generic;

public class Aspect
{
    private string name;
}

public class FateCharacter
{
    private string name;
    private string stress;
    private Dictionary<string, int> skills;
    Dictionary<Aspect, int> aspects;

    public FateCharacter () {
        skills = new Dictionary<string, int>();
        aspects = new Dictionary<Aspect, int>();
    }
}

public class Zone
{
    List<FateCharacter> heroes;
    List<FateCharacter> foes;

    Dictionary<Aspect, int> aspects;
    int max_characters = 4;
}
