// Stand-in for the game host's API: loads a mod folder and keeps its defs, genes, conditions and ticks.
using System.Reflection;
using System.Xml.Linq;

namespace Verse;

public static class Host
{
    public static List<Def> Defs = new();
    public static int TicksGame;
    static List<Assembly> assemblies = new() { typeof(Host).Assembly };
    static List<Action> links = new();

    public static void Load(string mod)
    {
        foreach (var dll in Directory.GetFiles(Path.Combine(mod, "Assemblies"), "*.dll"))
            assemblies.Add(Assembly.LoadFrom(dll));
        foreach (var file in Directory.GetFiles(Path.Combine(mod, "Defs"), "*.xml", SearchOption.AllDirectories))
            foreach (var e in XDocument.Load(file).Root.Elements())
                Defs.Add((Def)Read(e, FindType(e.Name.LocalName)));
        links.ForEach(link => link());
    }

    public static Def Get(Type type, string name) => Defs.First(d => type.IsInstanceOfType(d) && d.defName == name);

    public static void Tick(int ticks, Pawn pawn)
    {
        while (ticks-- > 0)
        {
            TicksGame++;
            foreach (var hediff in pawn.health.hediffSet.hediffs.OfType<HediffWithComps>().ToList())
            {
                float adjustment = 0;
                hediff.comps.ForEach(comp => comp.CompPostTick(ref adjustment));
                hediff.Severity += adjustment;
            }
        }
    }

    static Type FindType(string name) => assemblies.SelectMany(a => a.GetTypes()).First(t => t.FullName == name || t.Name == name);

    static object Read(XElement e, Type type)
    {
        if (e.Attribute("Class") is { } c) type = FindType(c.Value);
        if (type == typeof(Type)) return FindType(e.Value);
        if (type == typeof(string)) return e.Value;
        var obj = Activator.CreateInstance(type);
        if (obj is System.Collections.IList list)
            foreach (var li in e.Elements("li")) list.Add(Read(li, type.GetGenericArguments()[0]));
        else
            foreach (var child in e.Elements())
            {
                var field = type.GetField(child.Name.LocalName);
                if (typeof(Def).IsAssignableFrom(field.FieldType))
                    links.Add(() => field.SetValue(obj, Get(field.FieldType, child.Value)));
                else
                    field.SetValue(obj, Read(child, field.FieldType));
            }
        return obj;
    }
}

public class Def
{
    public string defName;
    public List<DefModExtension> modExtensions;
    public T GetModExtension<T>() where T : DefModExtension => modExtensions?.OfType<T>().FirstOrDefault();
}

public class DefModExtension { }

public class GeneDef : Def
{
    public Type geneClass;
}

public class HediffDef : Def
{
    public Type hediffClass = typeof(Hediff);
    public List<HediffCompProperties> comps = new();
    public static HediffDef Named(string defName) => (HediffDef)Host.Get(typeof(HediffDef), defName);
}

public class HediffCompProperties
{
    public Type compClass;
}

public class HediffComp
{
    public HediffWithComps parent;
    public Pawn Pawn => parent.pawn;
    public virtual void CompPostMake() { }
    public virtual void CompPostTick(ref float severityAdjustment) { }
}

public class Hediff
{
    public HediffDef def;
    public Pawn pawn;
    public float Severity;
}

public class HediffWithComps : Hediff
{
    public List<HediffComp> comps;
}

public class Pawn_HealthTracker
{
    public Pawn pawn;
    public HediffSet hediffSet = new();

    /// <summary>
    /// The part and dinfo arguments are ignored here, unlike the game, which attaches the condition
    /// to the given body part.
    /// </summary>
    public Hediff AddHediff(HediffDef def, object part, object dinfo)
    {
        var hediff = (Hediff)Activator.CreateInstance(def.hediffClass);
        hediff.def = def;
        hediff.pawn = pawn;
        hediffSet.hediffs.Add(hediff);
        if (hediff is HediffWithComps withComps)
        {
            withComps.comps = def.comps.ConvertAll(props => (HediffComp)Activator.CreateInstance(props.compClass));
            withComps.comps.ForEach(comp => { comp.parent = withComps; comp.CompPostMake(); });
        }
        return hediff;
    }

    public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);
}

public class HediffSet
{
    public List<Hediff> hediffs = new();
    public bool HasHediff(HediffDef def) => hediffs.Any(h => h.def == def);
}

public class Gene
{
    public GeneDef def;
    public Pawn pawn;
    public virtual void PostAdd() { }
    public virtual void PostRemove() { }
}

public class Pawn
{
    static int count;
    readonly int hash = count++;
    public Pawn_HealthTracker health;
    public RimWorld.Ideo Ideo;

    public Pawn() => health = new() { pawn = this };

    public bool IsHashIntervalTick(int interval) => (Host.TicksGame + hash) % interval == 0;

    public Gene AddGene(GeneDef def)
    {
        var gene = (Gene)Activator.CreateInstance(def.geneClass);
        gene.def = def;
        gene.pawn = this;
        gene.PostAdd();
        return gene;
    }

    /// <summary>
    /// Genes are kept in no list here, so removal only runs PostRemove, unlike the game, where the
    /// pawn's gene tracker also takes the gene out of its list.
    /// </summary>
    public void RemoveGene(Gene gene) => gene.PostRemove();
}

public static class Log
{
    /// <summary>
    /// Writes to standard error here, unlike the game, which writes to its own log; the tests read
    /// this output.
    /// </summary>
    public static void Error(string text) => Console.Error.WriteLine(text);
}
