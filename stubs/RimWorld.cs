// Stand-in for the game host's ideology API: a pawn's role in its ideology.
namespace RimWorld;

public class PreceptDef : Verse.Def { }

public class Precept_Role
{
    public PreceptDef def;
}

public class Ideo
{
    public Dictionary<Verse.Pawn, Precept_Role> roles = new();
    public Precept_Role GetRole(Verse.Pawn pawn) => roles.GetValueOrDefault(pawn);
}
