// Does the game host's part: loads the mod, gives a pawn its genes, a buff and a role, and ticks it.
using RimWorld;
using Verse;

Host.Load(args.Length > 0 ? args[0] : ".");
var ideo = new Ideo();
var pawn = new Pawn { Ideo = ideo };
void Step(string step)
{
    Host.Tick(60, pawn);
    Console.WriteLine($"{step}: " + string.Join(", ", pawn.health.hediffSet.hediffs.Select(h => $"{h.def.defName} {h.Severity}")));
}

var genes = Host.Defs.OfType<GeneDef>().Select(pawn.AddGene).ToList();
Step("genes added");
var buff = pawn.health.AddHediff(HediffDef.Named("MarksmanCommandBuff"), null, null);
Step("buff given");
ideo.roles[pawn] = new Precept_Role { def = new PreceptDef { defName = "IdeoRole_ShootingSpecialist" } };
Step("role assigned");
pawn.health.RemoveHediff(buff);
Step("buff taken off");
genes.ForEach(pawn.RemoveGene);
Step("genes removed");
