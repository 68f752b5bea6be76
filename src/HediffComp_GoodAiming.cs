/*
 * Sets a condition's severity to a value from 1 to 4 from two checks: whether the pawn's ideology
 * role is the shooting-specialist role and whether it carries the marksman-command condition. The
 * properties class links the condition to this comp. The comp checks once when the condition is
 * created and then every 60 ticks. It writes severity only when the new value differs from the
 * last one it wrote.
 */
using RimWorld;
using Verse;

namespace GalteBex
{
    public class HediffCompProperties_GoodAiming : HediffCompProperties
    {
        public HediffCompProperties_GoodAiming()
        {
            compClass = typeof(HediffComp_GoodAiming);
        }
    }

    public class HediffComp_GoodAiming : HediffComp
    {
        /// <summary>
        /// -1 never matches a computed value from 1 to 4, so the first check always writes
        /// severity.
        /// </summary>
        private int cachedStage = -1; // 存储上一次的阶段状态（-1 表示初始状态）

        public override void CompPostMake()
        {
            base.CompPostMake();
            UpdateStage(); // 初始状态检查
        }

        public override void CompPostTick(ref float severityAdjustment)
        {
            base.CompPostTick(ref severityAdjustment);
            // The hash-based interval spreads pawns' checks over different ticks instead of
            // running them all on the same tick.
            if (Pawn.IsHashIntervalTick(60)) // 每60 ticks检查一次
            {
                UpdateStage();
            }
        }

        private void UpdateStage()
        {
            // 确保 Pawn 有效
            if (Pawn == null) return;

            // 1. 检查枪战意识形态角色
            bool hasShootingSpecialistRole = HasShootingSpecialistRole();

            // 2. 检查神射命令附属
            bool hasMarksmanCommand = Pawn.health.hediffSet.HasHediff(HediffDef.Named("MarksmanCommandBuff"));

            // 决定新阶段
            int newStage;
            // The buff alone gives 2, the role alone gives 3, both give 4 and neither gives 1.
            if (hasShootingSpecialistRole && hasMarksmanCommand)
                newStage = 4;
            else if (hasMarksmanCommand)
                newStage = 2;
            else if (hasShootingSpecialistRole)
                newStage = 3;
            else
                newStage = 1;

            // 仅当阶段变化时更新
            if (newStage != cachedStage)
            {
                // The cache only records what this comp wrote, so if other code changes Severity
                // it is not reset until the computed value changes.
                parent.Severity = newStage;
                cachedStage = newStage; // 更新缓存
            }
        }

        private bool HasShootingSpecialistRole()
        {
            var ideo = Pawn.Ideo;
            if (ideo == null) return false;

            var role = ideo.GetRole(Pawn);
            // A pawn with no role returns false.
            return role != null && role.def.defName == "IdeoRole_ShootingSpecialist";
        }
    }
}
