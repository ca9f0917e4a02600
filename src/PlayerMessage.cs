/*
 * Holds one in-game message, which can carry an offered mission. FormatBodyText word-wraps Body to
 * a character width. CreateMissionSubject picks one of five random subject lines for a success or
 * a failure reply.
 */
using System;

namespace SpacePirates
{
	public class PlayerMessage
	{
		public int Class;
		public Mission OfferedMission;
		public string Title;
		public string From;
		public string Body;
		public bool Read;
		public bool CanReply;
		public bool Replied;
		public DateTime Recieved;

		public string FormatBodyText(int Width)
		{
			int StartNewSlice = 0;
			string Chunk;
			int SpacePos;
			int Length = 0;
			bool Finished = false;
			string Output = "";
			int LineLength = 0;
			while (!Finished)
			{
				// Each chunk runs up to and including a space, so the output stops at Body's last
				// space. Mission descriptions end with a space, so their final sentence is kept.
				SpacePos = Body.IndexOf(" ", StartNewSlice);

				if (SpacePos > -1)
				{
					Chunk = (Body.Substring(StartNewSlice, 1 + SpacePos - StartNewSlice));
					Length += Chunk.Length;
					// A line break goes before the chunk that would pass Width. For example, width
					// 10 and "ab cd efgh ij " give "ab cd \nefgh ij ". A chunk wider than Width
					// gets its own over-long line, with a break before it even at the start.
					if (LineLength + Chunk.Length > Width)
					{
						Output += "\n";
						LineLength = 0;
					}
					Output += Chunk;
					StartNewSlice = SpacePos + 1;
					LineLength += Chunk.Length;
				}

				if (SpacePos == -1)
				{
					Finished = true;
				}
			}
			return Output;
		}

		public string CreateMissionSubject(bool success)
		{
			string subject = " ";
			Random RndGen = new Random();
			if (success)
			{
				int index = RndGen.Next(5);
				if (index == 0) subject = "More work if you want it";
				if (index == 1) subject = "Good work!";
				if (index == 2) subject = "Could use some help!";
				if (index == 3) subject = "Want to earn more cash?";
				if (index == 4) subject = "Reply for more jobs";

			}
			if (!success) 
			{
				int index = RndGen.Next(5);
				if (index == 0) subject = "You lousy kvardvar!";
				if (index == 1) subject = "Gee, thanks for nothin!";
				if (index == 2) subject = "Bad move";
				if (index == 3) subject = "complaint";
				if (index == 4) subject = "You kuzzed up buddy!";

			}
			return subject;
		}

	}



}
