using UnityEngine;

namespace ScarletMansion.GamePatch.Enemies
{
    /// <summary>The mansion's maid; her knife is drawn at her hand's bone.</summary>
    public class MaidVariant : EnemyAI
    {
        public Transform knifeRenderTransform;
    }
}
