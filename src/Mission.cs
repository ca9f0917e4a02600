/*
 * Generates one random mission offer. GenBasicMission derives a minimum ranking and gathers
 * candidate systems by distance in the X-Z plane from the start system. It then fills the fields
 * for a courier, passenger or hit mission and sometimes attaches a new Contact. Courier and
 * passenger durations and rewards grow with the distance to the chosen system, while hit rewards
 * grow with the ranking. Apart from the contact's name, all randomness comes from the caller's
 * Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
	public class Mission
	{
		// some info is needed for navigation systems
		public int StartSystem;
		public int EndSystem;
		public int ActionSystem;
		public MissionType Type = new MissionType();
		// Missions come in 3 main classes: shipping, passenger, or hit.  
		// amounts here are those for shipped quantities.
		public int MissionCargo;
		public int MissionPassengers;
		// mission target names for 2-target missions.
		public string MainTargetName;
		public string EndTargetName;
		public bool FinishedPart1;
		public bool FinishedPart2;

		public int UpgradeForMission;
		public int MissionStartUpgradeGift;
		public int MissionEndUpgradeGift;
		public bool StartGiftIsPermanent;
		public Vector3 EggPosition = new Vector3();
		public int EggModel;
		public string MissionTitle;
		public string MissionDescription;
		
		public int MinRanking;
		public float Reward;
		public bool LeadsToContact;
		public Contact MissionContact;
		public TimeSpan MissionDuration;
		public int DurH;
		public int DurM;
		public int DurS;
		public TimeSpan TimeMissionActive;
		public int ActH;
		public int ActM;
		public int ActS;

		public void GenBasicMission(Random RndGen, int Seed1, int Seed2, float Seed3, int startSystem, List<SystemStub> Sector)
		{
			int MissionKind = RndGen.Next(3) + 1;
			// The ranking is 0 to 9 when the seed product is nonnegative; a negative product gives
			// a negative remainder. For example, seeds 2, 3 and 1.5 give (int)4.71 = 4, then 24
			// plus a roll of 17 is 41, and 41 % 10 = 1.
			int TempRanking = (Seed1 * Seed2 * (int)(Seed3 * 3.1412) + RndGen.Next(60)) % 10;
			MinRanking = TempRanking;
			// For example, ranking 1 gives 4 + 8 + 2..6 = 14..18, which is tripled below to
			// 42..54.
			int SearchRadius = 4 + TempRanking * 8 + (RndGen.Next(5) + 2);

			SearchRadius *= 3;
			SystemStub SourceSystem = Sector[startSystem];
			List<int> ValidTargetSystems = new List<int>();
			var SourcePosition = new Vector2(SourceSystem.Position.X, SourceSystem.Position.Z);
			// This needs at least one other system more than 1 unit away. Each pass that finds
			// none doubles the radius and rescans.
			while (ValidTargetSystems.Count < 1)
			{
				foreach (SystemStub OtherSystem in Sector)
				{
					Vector2 Distance = new Vector2(OtherSystem.Position.X, OtherSystem.Position.Z);
					Distance -= SourcePosition;
					// The lower bound of 1 drops the start system itself.
					if (Distance.Length() > 1 && Distance.Length() < SearchRadius)
					{
						ValidTargetSystems.Add(Sector.IndexOf(OtherSystem));
					}
				}
				SearchRadius *= 2;  // if no satisfactory destination found, expand search radius and try again
			}
			Vector2 TargetOffset;

			// MissionKind is 1 to 3, one case each.
			switch (MissionKind)
			{
				//courier mission
				case 1:
					Type = MissionType.Courier;
					MissionCargo = RndGen.Next(3) + 1;
					StartSystem = startSystem;
					EndSystem = ValidTargetSystems[RndGen.Next(ValidTargetSystems.Count)];
					TargetOffset = new Vector2(Sector[EndSystem].Position.X, Sector[EndSystem].Position.Z);
					TargetOffset -= SourcePosition;
					// For example, a system 80 units away gives a length of 10, so 1680 s (28
					// minutes) and a reward of 77 × (6 + 50) = 4312.
					TargetOffset /= 8;
					MissionDuration = new TimeSpan(0, 0, (int)(TargetOffset.Length() * 168));
					// Hours leaves out whole days of the span.
					DurH = MissionDuration.Hours;
					DurM = MissionDuration.Minutes;
					DurS = MissionDuration.Seconds;
					Reward = 77 * (6 + TargetOffset.Length() * 5);
					MissionTitle = "CARGO DELIVERY";
					MissionDescription = "The shipping of a " + MissionCargo.ToString() + "T package to the " + Sector[EndSystem].Name + " space station is requested.  ";
					MissionDescription += "A reward of " + Reward.ToString("F02") + " is offered for delivery within ";
					MissionDescription += MissionDuration.ToString() + " of accepting job. ";
					break;

				//passenger mission
				case 2:
					Type = MissionType.Taxi;
					MissionPassengers = 1;
					StartSystem = startSystem;
					EndSystem = ValidTargetSystems[RndGen.Next(ValidTargetSystems.Count)];
					TargetOffset = new Vector2(Sector[EndSystem].Position.X, Sector[EndSystem].Position.Z);
					TargetOffset -= SourcePosition;
					TargetOffset /= 8;
					// The same 80 units here give 1460 s (24:20) and a reward of 83 × 56 = 4648.
					MissionDuration = new TimeSpan(0, 0, (int)(TargetOffset.Length() * 146));
					DurH = MissionDuration.Hours;
					DurM = MissionDuration.Minutes;
					DurS = MissionDuration.Seconds;
					Reward = 83 * (6 + TargetOffset.Length() * 5);
					MissionTitle = "PASSAGE REQUIRED";
					MissionDescription = "Transport of a passenger to the " + Sector[EndSystem].Name + " space station is requested.  ";
					MissionDescription += "A reward of " + Reward.ToString("F02") + " is offered for delivery within ";
					MissionDescription += MissionDuration.ToString() + " of accepting job. ";
					break;

				//hit mission
				case 3:
					// Hit missions set no EndSystem or MissionDuration, so those keep their
					// previous values.
					Type = MissionType.Hit;
					StartSystem = startSystem;
					// The pool has 30 characters, so Next(Length) covers every index.
					string LetterPool = "ABCDFGHJKLMNPQRTUWXYZ123456790";
					for (int i = 0; i < 7; i++)
					{
						// MainTargetName is null on a new Mission, and += treats null as empty, so
						// the name ends up seven characters long.
						MainTargetName += LetterPool.Substring(RndGen.Next(LetterPool.Length), 1);
					}
					// For example, ranking 3 gives 15 × 27.4 = 411, plus 0 to 723.1.
					Reward = (12 + MinRanking) * 27.4f + (RndGen.Next(7232) / 10f);
					float CaseNum = Reward * Seed3;
					MissionTitle = "SANCTIONED RETIREMENT";
					MissionDescription = "Sector Flight Control has sanctioned the retirement of the pilot of ship ";
					MissionDescription += MainTargetName + " for breach of Trading And Combat Statute #";
					MissionDescription += CaseNum.ToString("F03") + ".  A reward of " + Reward.ToString("F02");
					MissionDescription += " is offered for completion, along with a positive entry on your legal record. ";

					break;
			}

			// Only rankings of 2 or more can lead to a contact, and then only on a one-in-three
			// roll.
			if (TempRanking > 1 && RndGen.Next(3) == 1)
			{
				LeadsToContact = true;
				MissionContact = new Contact();
				MissionContact.Initialize(StartSystem, 1, false);
			}

		}
	}
}
