/*
 * Links a condition to a gene. When the gene is added, the condition named in its def's mod
 * extension is given to the pawn unless the pawn already has it. When the gene is removed, every
 * condition of that def is taken off. If the def lacks the extension, adding logs an error and
 * removing does nothing.
 */
using Verse;
using System.Linq;

namespace GalteBex
{
    // Gene 类：施加或移除指定的 Hediff
    public class Gene_GiveHediff : Gene
    {
        // 获取 GeneGivesHediffExtension 扩展
        private GeneGivesHediffExtension Extension => def.GetModExtension<GeneGivesHediffExtension>();

        // 获取 hediffDef（从扩展中）
        private HediffDef HediffToGive => Extension?.hediffDef;

        public override void PostAdd()
        {
            base.PostAdd();
            // 当 Gene 被添加到殖民者时，应用 Hediff
            ApplyHediff();
        }

        public override void PostRemove()
        {
            base.PostRemove();
            // 当 Gene 从殖民者移除时，移除 Hediff
            RemoveHediff();
        }

        private void ApplyHediff()
        {
            if (HediffToGive == null)
            {
                Log.Error($"Gene {def.defName} 缺少 GeneGivesHediffExtension 或未设置 hediffDef。");
                return;
            }

            // The presence check keeps the pawn at one instance, even if several genes name the
            // same condition.
            if (pawn.health?.hediffSet != null && !pawn.health.hediffSet.HasHediff(HediffToGive))
            {
                pawn.health?.AddHediff(HediffToGive, null, null);
            }
        }

        private void RemoveHediff()
        {
            if (HediffToGive == null || pawn.health?.hediffSet == null)
            {
                return;
            }

            // 找到并移除该类型的所有 Hediff
            var hediffs = pawn.health.hediffSet.hediffs
                .Where(h => h.def == HediffToGive)
                .ToList();

            // The matches were first copied into a list, because RemoveHediff changes the hediffs
            // collection being scanned. This also removes copies of the condition that came from
            // other sources.
            foreach (var h in hediffs)
            {
                pawn.health.RemoveHediff(h);
            }
        }
    }

    // GeneGivesHediffExtension 类：Gene 扩展，用于指定 Hediff
    public class GeneGivesHediffExtension : DefModExtension
    {
        public HediffDef hediffDef; // 存储 hediffDef 的属性
    }
}
