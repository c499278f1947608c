/*
 * Command that damages the receiver unit by sending a DAMAGE_UNIT network call to all peers with
 * the attacker's team side and the amount. The attacker's team is read from its UnitInfo when the
 * command is built. Execute picks the TNObject or PFTNObject component according to the network
 * implementation in use.
 */
using TNet;
using Valtelor;
using Synerex;
using UnityEngine;

namespace SvS
{
    public class DamageUnitCommand : ACommand
    {
        public enum DamageType
        {
            Normal,
            Explosive,
            InstantDeath
        }

        public Team damageFrom;
        private int damage;
        private DamageType damageType;
        
        public DamageUnitCommand(GameObject receiver, GameObject from, int damage, DamageType damageType) : base(receiver)
        {
            damageFrom = from.GetComponent<UnitInfo>().MyTeam;
            this.damage = damage;
            this.damageType = damageType;
        }

        public override void Execute()
        {
            if (damageFrom == null)
            {
                Debug.Log("Damage averted from unit that died");
                return;
            }

            var unitInfo = GetReceiverComponent<UnitInfo>();
            if (unitInfo.IsNull())
            {                 
                LogExecuteException("Required Component (UIInfo) did not exist");
                return;
            }
            
            var damageAmount = damage;
            // Instant death sends the unit's current Health as the amount, so exactly the
            // remaining health is dealt; other damage types send the stored amount unchanged.
            if (this.damageType == DamageType.InstantDeath)
            {
                damageAmount = unitInfo.Health;
            }

			// The receiver must carry the network component that matches the active
			// implementation, or the command logs and sends nothing.
			if (BGUtilities.GetNetImpl () == PFConstants.Net.IMPL_TNET) {
				var tno = this.GetReceiverComponent<TNObject>();
				if (tno.IsNull())
				{ 
					LogExecuteException("Required Component (TNObject) did not exist");
					return;
				}
				tno.Send(PFConstants.Net.DAMAGE_UNIT, Target.All, damageFrom.teamSide, damageAmount);
			} else {
				var tno = this.GetReceiverComponent<PFTNObject>();
				if (tno.IsNull())
				{ 
					LogExecuteException("Required Component (TNObject) did not exist");
					return;
				}
				tno.Send(PFConstants.Net.DAMAGE_UNIT, PFTNet.Target.All, damageFrom.teamSide, damageAmount);
			}
        }
    }

}
