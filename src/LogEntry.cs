/*
 * Plain record for one ship log line: a type code, text, time and system index.
 */
using System;

namespace SpacePirates
{
	public class LogEntry
	{
		public int Type;
		public string Descriptor;
		public DateTime EntryTime;
		public int InSystem;
	}

}
