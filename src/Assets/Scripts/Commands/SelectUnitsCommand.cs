/*
 * Packages a troop selection into a GameAction and hands it to a team's action queue. It does not
 * act on the receiver directly.
 */
using UnityEngine;

namespace SvS
{
	public class SelectUnitsCommand : ACommand
	{
		private GameObject[] units;
		private StationAndDeployUnits script;
		private Team team;
		
		public SelectUnitsCommand( GameObject receiver, Team command, StationAndDeployUnits deployer, GameObject[] units ) : base( receiver )
		{
			this.script = deployer;
			this.units = units;
			this.team = command;
		}
		
		public override void Execute ()
		{
			GameAction action = new GameAction( GameAction.GameActionType.TROOP_SELECTION );
			
			action[ "Units" ] = this.units;
			action[ "Script" ] = this.script;
			// Stores the root of the deployer's hierarchy, so the action names the whole object
			// and not only the child that holds the script.
			action[ "GameObject" ] = this.script.transform.root.gameObject;
			
			this.team.QueueAction( action );
		}
	}
}
