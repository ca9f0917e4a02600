/*
 * Represents a generated mission contact with a two-word random name, a home system index, a legal
 * value and a countdown to the next mission. Initialize sets the identity fields and leaves the
 * contact inactive. Once IsActivated is true, each Update subtracts elapsed game time from
 * TimeToNext, mirrors it into hour, minute and second fields, and raises InvokeNewMission after it
 * drops below zero. Nothing here clears that flag or refills the timer.
 */
using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
	public class Contact
	{
		public string Name;
		public int HomeSystem;
		public int Legal = 0;
		public bool HasBoss = false;
		public int CompletedMissions = 0;
		public bool IsActivated = false;
		public TimeSpan TimeToNext = new TimeSpan();
		/// <summary>
		/// Hours, minutes and seconds of TimeToNext, refreshed on each active Update. Hours leaves
		/// out whole days.
		/// </summary>
		public int NextH;
		public int NextM;
		public int NextS;
		
		public bool InvokeNewMission = false;

		public PlayerMessage NewMissionMessage;


		/// <summary>
		/// Turns the seed product into an integer string and reads its first three digit pairs,
		/// each choosing one dash-separated syllable; a shorter string is padded with leading zeros
		/// to six digits. Pair "00" gives "odi" and pair "01" "fy".
		/// </summary>
		public string CreateName(float Seed1, float Seed2, float Seed3)
		{
			string Output = "";
			// Only the first six digits are read, so for large products the low digits never
			// matter. For example, a Hash of 12345678 reads 12, 34 and 56, which give zaf, ishi
			// and tilo, and the method returns ZAFISHITILO.
			double Hash = Seed1 * Seed2 * Seed3 * 3.1415927f * 25894.67;
			string HashDigits = Hash.ToString("F0").PadLeft(6, '0');
			// Holds 100 syllables, each followed by a dash, so every pair from 00 to 99 selects
			// one. The trailing dash lets the last syllable be cut like the others.
			string Syllables = "odi-fy-oba-che-ip-op-lae-zz-we-fth-ai-pph-zaf-zaph-sno-mo-swe-sve-dji-ahm-du-feo-besh-qe-qu-pen-jun-plo-pho-thu-unc-hoe-jov-vul-ishi-twa-gah-pi-spo-swi-wro-kun-xel-ean-ian-iai-pad-char-eme-ups-leo-ard-bar-tag-ewi-etha-tilo-ash-uta-tat-ine-bok-maas-sle-gun-ril-dum-fre-ach-odo-cri-das-les-bra-ill-dri-ven-chi-obe-raec-tis-hob-lar-tep-com-yhi-yho-pro-iun-umi-ille-evi-soan-ban-ger-san-dma-shi-smy-fav-";
			int SplitLen = 2;
			for (int cnt = 0; cnt < (SplitLen + 1); cnt++)
			{
				string TempSection = HashDigits.Substring(cnt * 2, 2);
				int Pos = Convert.ToInt16(TempSection);
				int dashPos = -1;
				// After Pos searches, dashPos is the dash just before syllable Pos. It stays -1
				// when Pos is 0.
				for (int i = 0; i < Pos; i++)
				{
					dashPos = Syllables.IndexOf("-", dashPos + 1);
				}
				// Length includes the closing dash, which is why one is subtracted below.
				int Length = Syllables.IndexOf("-", dashPos + 1) - dashPos;
				string chunk = Syllables.Substring(dashPos + 1, Length - 1);
				Output += chunk;
			}
			Output = Output.ToUpper();
			return Output;
		}

		public void Initialize(int home, int flavor, bool IsUnderling)
		{
			Random RndGen = new Random();
			// All seeds are nonnegative, so the hash string never starts with a minus sign.
			Name = CreateName((float)(RndGen.NextDouble() * 345), (float)(RndGen.NextDouble() * 824), (float)(RndGen.NextDouble() * 735));
			Name += " ";
			Name += CreateName((float)(RndGen.NextDouble() * 892), (float)(RndGen.NextDouble() * 456), (float)(RndGen.NextDouble() * 783));
			HomeSystem = home;
			Legal = flavor;
			HasBoss = IsUnderling;
			IsActivated = false;
		}

		public void Update(GameTime gameTime)
		{
			if(IsActivated)
			{
				TimeToNext -= gameTime.ElapsedGameTime;
				NextH = TimeToNext.Hours;
				NextM = TimeToNext.Minutes;
				NextS = TimeToNext.Seconds;
				// The flag stays true on every later Update while the span is negative.
				if(TimeToNext < new TimeSpan(0,0,0))
				{
					InvokeNewMission = true;
				}
			}
		}
	}
}
