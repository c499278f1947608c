/*
 * Command that switches the receiver's ChangeTower script to the given unit type.
 */
using UnityEngine;

namespace SvS
{
    public class ConvertTowerCommand : ACommand
    {
        private UnitTypesEnum toType;
        
        public ConvertTowerCommand(GameObject receiver, UnitTypesEnum type) : base(receiver)
        {
            toType = type;
        }

        public override void Execute()
        {
            GetReceiverComponent<ChangeTower>().ChangeTowerTo(toType);
        }
    }
}
