#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpacePirates;
#endregion

namespace SpacePirates
{
	public partial class Game1 : Game
	{
		//Allows AIs to choose a new target.
		protected void ChooseNewAITarget(aiPlayer Enemy, Random RndGen)
		{ //Lots of options, so we'll define a priority list.
			if(HarryInProgress == false)
			{
				//First, evil pirates like money, so they'll look for any floating cargo within 220km
				//Second, enemies will set their sights on the player if he stands out.
				//Third, ais will target each other for some mining action. where possible
				//fourth, ais will return to the station to enjoy a short rest.
				//Last, ais will head for a planet chosen at random.
				if(Enemy.Model == 0 || Enemy.Model == 9 || Enemy.Model == 12) //Evil Pirates
				{
					int[] AttackPlayerPriority = new int[5];
					AttackPlayerPriority[0] = 5;
					AttackPlayerPriority[1] = 4;
					AttackPlayerPriority[2] = 3;
					AttackPlayerPriority[3] = 2;
					AttackPlayerPriority[4] = 1;
					
					bool BehaviourChosen = false;
					int Highest = -1;
					if(Enemy.ShipBehaviour == ShipMode.GrabCrate)
					{
						Highest = 5;
					}
					if(Enemy.ShipBehaviour == ShipMode.AttackPlayer)
					{
						Highest = 4;
					}
					if(Enemy.ShipBehaviour == ShipMode.AttackOtherAI)
					{
						Highest = 3;
					}
					if(Enemy.ShipBehaviour == ShipMode.ToStation)
					{
						Highest = 2;
					}
					if(Enemy.ShipBehaviour == ShipMode.Wander)
					{
						Highest = 1;
					}
					// The scan starts at the rank of the current behaviour, so a ship only falls
					// back to equal or lower priorities. A ship heading to the station (2) never
					// switches to a crate or the player. Any mode not listed leaves Highest at -1,
					// so the loop is skipped and the ship keeps its target.
					for(int i = Highest; i > -1; i--)
					{
						// This runs for i = 5, 4 and 3, so ships attacking the player or another
						// AI still check for cargo first. BehaviourChosen makes only the first
						// pass count.
						if(i > 2 && BehaviourChosen == false)
						{
							for(int j = 0; j < FloatingCargo.Count; j++)
							{
								// The loop keeps going after a match, but the flag means the first
								// crate in list order within range wins, not the nearest one.
								if(Vector3.Distance(FloatingCargo[j].Position, Enemy.Position) < 220000.0f && BehaviourChosen == false)
								{//Its close enough to worth grabbing.
									Enemy.Target = FloatingCargo[j];
									Enemy.TargetClass = TargetType.Crate;
									Enemy.TargetIndex = j;
									Enemy.ShipBehaviour = ShipMode.GrabCrate;
									BehaviourChosen = true;
								}
							}
						}
						// This caps how many ships may attack the player. For example, with
						// Ranking 6 and LawStrength 11 the cap is 3 * 1.0 = 3, so the ship attacks
						// only while fewer than 3 already do. At LawStrength 21 the cap is 0.
						if(i == 4 && BehaviourChosen == false && LocalPlayer.Docked == false && LocalPlayer.CloakDeployed == false && LocalPlayer.DeployCloak == false && Vector3.Distance(Enemy.Position, LocalPlayer.Position) < 50000.0f && AttackingLocalPlayer < (LocalPlayer.Ranking / 2.0f)*((21.0f - CurrentSolarSystem.LawStrength) / 10.0f))
						{//50km is a good range to be able to have a dogfight.
							Enemy.Target = LocalPlayer;
							Enemy.TargetClass = TargetType.LocalPlayer;
							Enemy.TargetIndex = 1;
							Enemy.ShipBehaviour = ShipMode.AttackPlayer;
							BehaviourChosen = true;
						}
						if(i == 3 && BehaviourChosen == false)
						{
							for(int j = 0; j < Enemies.Count; j++)
							{
								aiPlayer TestEnemy = Enemies[j];
								// This skips ships already fighting another AI, the ship itself,
								// ships already targeting this one, mission enemies and docked
								// ships.
								if(Vector3.Distance(TestEnemy.Position, Enemy.Position) < 120000.0f && BehaviourChosen == false && TestEnemy.ShipBehaviour != ShipMode.AttackOtherAI && Enemy.Name != TestEnemy.Name && TestEnemy.TargetName != Enemy.Name && TestEnemy.IsMissionEnemy == false && TestEnemy.Docked == false)
								{
									Enemy.Target = TestEnemy;
									Enemy.TargetClass = TargetType.AI;
									Enemy.TargetIndex = j;
									Enemy.ShipBehaviour = ShipMode.AttackOtherAI;
									Enemy.TargetName = TestEnemy.Name;
									BehaviourChosen = true;
								}
							}
						}
						if(i == 2 && BehaviourChosen == false)
						{
							Vector3 RelativeStationPosition = CurrentSolarSystem.Station.Position - Enemy.Position;
							// The station counts only between 80km and 8000km away.
							if(RelativeStationPosition.Length() < 8000000.0f && RelativeStationPosition.Length() > 80000.0f && BehaviourChosen == false)
							{
								Enemy.Target = null;
								Enemy.TargetClass = TargetType.Station;
								Enemy.TargetIndex = 0;
								Enemy.ShipBehaviour = ShipMode.ToStation;
								BehaviourChosen = true;
							}
						}
						if(i == 1 && BehaviourChosen == false)
						{
							int IndexOfChosenPlanet = RndGen.Next(CurrentSolarSystem.Planets.Count);
							Enemy.TargetClass = TargetType.Planet;
							Enemy.TargetIndex = IndexOfChosenPlanet;
							Enemy.ShipBehaviour = ShipMode.ToPlanet;
							
							BehaviourChosen = true;
						}
					}
				}
				if(Enemy.Model == 1 || Enemy.Model == 10) //Evil Pirate Transporters
				{//Cant attack, so it will either perform evil transportation or mine to make his other half ship a little more predatory.
					int[] AttackPlayerPriority = new int[5];
					AttackPlayerPriority[0] = 5;
					AttackPlayerPriority[1] = 4;
					AttackPlayerPriority[2] = 3;
					AttackPlayerPriority[3] = 2;
					AttackPlayerPriority[4] = 1;
					
					bool BehaviourChosen = false;
					// Only crate, station and wander modes have a rank here, so a transporter in
					// any other mode keeps its target.
					int Highest = -1;
					if(Enemy.ShipBehaviour == ShipMode.GrabCrate)
					{
						Highest = 3;
					}
					if(Enemy.ShipBehaviour == ShipMode.ToStation)
					{
						Highest = 2;
					}
					if(Enemy.ShipBehaviour == ShipMode.Wander)
					{
						Highest = 1;
					}
					for(int i = Highest; i > -1; i--)
					{
						if(i == 3 && BehaviourChosen == false)
						{
							for(int j = 0; j < FloatingCargo.Count; j++)
							{
								if(Vector3.Distance(FloatingCargo[j].Position, Enemy.Position) < 120000.0f && BehaviourChosen == false)
								{//Its close enough to worth grabbing.
									Enemy.Target = FloatingCargo[j];
									Enemy.TargetClass = TargetType.Crate;
									Enemy.TargetIndex = j;
									Enemy.ShipBehaviour = ShipMode.GrabCrate;
									BehaviourChosen = true;
								}
							}
						}
						if(i == 2 && BehaviourChosen == false)
						{
							Vector3 RelativeStationPosition = CurrentSolarSystem.Station.Position - Enemy.Position;
							// Transporters use a tighter station window, between 5km and 800km.
							if(RelativeStationPosition.Length() < 800000.0f && RelativeStationPosition.Length() > 5000.0f && BehaviourChosen == false)
							{
								Enemy.Target = null;
								Enemy.TargetClass = TargetType.Station;
								Enemy.TargetIndex = 0;
								Enemy.ShipBehaviour = ShipMode.ToStation;
								BehaviourChosen = true;
							}
						}
						if(i == 1 && BehaviourChosen == false)
						{
							int IndexOfChosenPlanet = RndGen.Next(CurrentSolarSystem.Planets.Count);
							Enemy.TargetClass = TargetType.Planet;
							Enemy.TargetIndex = IndexOfChosenPlanet;
							Enemy.ShipBehaviour = ShipMode.ToPlanet;
							
							BehaviourChosen = true;
						}
					}
				}
			}//End of Evil Pirate Section
			if(HarryInProgress == true)
			{
				if(LocalPlayer.CloakDeployed == true)
				{
					bool BehaviourChosen = false;
					for(int j = 0; j < Enemies.Count; j++)
					{
						// Each ship has a 1-in-8 chance, so a pass may pick no one and the
						// behaviour stays unchanged.
						if(RndGen.Next(8) == 2 && BehaviourChosen == false && Enemy.Name != Enemies[j].Name && Enemy.Name != Enemies[j].TargetName)
						{
							Enemy.Target = Enemies[j];
							Enemy.TargetClass = TargetType.AI;
							Enemy.TargetIndex = j;
							Enemy.ShipBehaviour = ShipMode.AttackOtherAI;
							Enemy.TargetName = Enemies[j].Name;
							BehaviourChosen = true;
						}
					}
				 }
				 // During the event the player is targeted whenever the cloak is not deployed,
				 // whatever the distance or rank.
				 if(LocalPlayer.CloakDeployed == false)
				 {
				 	Enemy.Target = LocalPlayer;
				 	Enemy.TargetClass = TargetType.LocalPlayer;
				 	Enemy.TargetIndex = 1;
				 	Enemy.ShipBehaviour = ShipMode.AttackPlayer;
				 }
			}
		}//End of AI Target Choice
	}//End of class
}//End of Namespace
