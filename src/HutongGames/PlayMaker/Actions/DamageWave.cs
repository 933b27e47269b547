using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Action to give Damage to a wave.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class DamageWave : FsmStateAction
    {
        [Tooltip("Wave Number to damage")]
        public FsmInt WaveNumber;               //Wave which will be damage

        public FsmInt Damage = 100;                    //Damage to the Wave

        public override void OnEnter()
        {
            // This runs without a null check, so both the entity manager and its wave manager must
            // exist when the state is entered.
            EntityManager.Instance.WaveManager.DamageWave(WaveNumber.Value, Damage.Value);
            Finish();
        }
    }
}
