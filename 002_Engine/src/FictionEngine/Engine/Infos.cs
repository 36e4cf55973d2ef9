/*
 * A serializable struct holding a single player count stored as a short.
 */
using System;

namespace FictionEngine.Engine
{
	[Serializable]
	public struct Infos
	{
		public short players;
	}
}
