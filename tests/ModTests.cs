/*
 * Loads the mod folder four levels above the test binaries once, in the static constructor, then
 * each test builds a fresh pawn and inspects the conditions in its health set. The tests cover a
 * gene added twice, a gene def with no mod extension, removal of every copy of the condition, and
 * severity following the marksman buff and the shooting specialist role.
 */
using RimWorld;
using Verse;
using Xunit;

public class ModTests
{
    static ModTests() => Host.Load(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    static GeneDef Gene => (GeneDef)Host.Get(typeof(GeneDef), "GoodAimingGene");
    static HediffDef GoodAiming => HediffDef.Named("GoodAiming");
    static HediffDef Buff => HediffDef.Named("MarksmanCommandBuff");

    /// <summary>
    /// Fails unless exactly one condition of the GoodAiming def is on the pawn, and returns that
    /// one.
    /// </summary>
    static Hediff Given(Pawn pawn) => Assert.Single(pawn.health.hediffSet.hediffs, h => h.def == GoodAiming);

    [Fact]
    public void GeneAddedGivesTheConditionOnce()
    {
        var pawn = new Pawn();
        pawn.AddGene(Gene);
        pawn.AddGene(Gene);
        Given(pawn);
    }

    [Fact]
    public void GeneWithoutExtensionLogsAndGivesNothing()
    {
        var error = new StringWriter();
        Console.SetError(error);
        var pawn = new Pawn();
        pawn.AddGene(new GeneDef { defName = "Bare", geneClass = Gene.geneClass });
        Assert.Contains("Bare", error.ToString());
        Assert.Empty(pawn.health.hediffSet.hediffs);
    }

    [Fact]
    public void GeneRemovedTakesOffEveryCopy()
    {
        var pawn = new Pawn();
        var gene = pawn.AddGene(Gene);
        pawn.health.AddHediff(GoodAiming, null, null);
        pawn.health.AddHediff(Buff, null, null);
        pawn.RemoveGene(gene);
        Assert.Equal(Buff, Assert.Single(pawn.health.hediffSet.hediffs).def);
    }

    /// <summary>
    /// Ticks one at a time and asserts severity is unchanged before each tick, stopping after the
    /// tick that lands on the pawn's 60-tick hash interval. It returns the severity after that
    /// tick, so a change may happen only on that tick.
    /// </summary>
    static float Check(Pawn pawn, Hediff hediff)
    {
        var before = hediff.Severity;
        do
        {
            Assert.Equal(before, hediff.Severity);
            Host.Tick(1, pawn);
        } while (!pawn.IsHashIntervalTick(60));
        return hediff.Severity;
    }

    [Fact]
    public void SeverityFollowsRoleAndBuffWhenItChanges()
    {
        var ideo = new Ideo();
        var pawn = new Pawn { Ideo = ideo };
        pawn.AddGene(Gene);
        var hediff = Given(pawn);
        Assert.Equal(1, hediff.Severity);
        hediff.Severity = 9;
        Assert.Equal(9, Check(pawn, hediff));
        var buff = pawn.health.AddHediff(Buff, null, null);
        Assert.Equal(2, Check(pawn, hediff));
        ideo.roles[pawn] = new Precept_Role { def = new PreceptDef { defName = "IdeoRole_ShootingSpecialist" } };
        Assert.Equal(4, Check(pawn, hediff));
        pawn.health.RemoveHediff(buff);
        Assert.Equal(3, Check(pawn, hediff));
    }
}
