using UnityEngine;
using System;
using FictionEngine.Engine;
using FictionEngine.Engine.Effects;

namespace FictionEngine.Engine
{
	/// <summary>
	/// Contract interface between objects that define base structure of the
	/// fiction system. Such as the <c>IFictionObject</c>
	/// </summary>
	public interface IStory
	{
		Action<IStory, IFictionObject, IFictionObject[]> DebugCallback { get; set; }
		bool switchPlayerNextTurn { get; set; }

		/// <summary>
		/// An array of every IFictionObject contains
		/// </summary>
		IFictionObject[] fictionObjects { get; }

		/// <summary>
		/// An array of every Player object used
		/// </summary>
		Player[] players { get; }

		/// <summary>
		/// The counters used by the story
		/// </summary>
		Counters counters { get; }

		/// <summary>
		/// The index to the current player who is playing
		/// </summary>
		byte currentPlayer { get; }
		int currentLang { get; }
		int maxPunchlines { get; set; }

		void LoadFile(string file, int lang);

		void Select(IFictionObject obj);

		/// <summary>
		/// Select the nextl list of IFictionObject
		/// </summary>
		IFictionObject[] MoveNext();
		
		/// <summary>
		/// Add a tags in active tags list
		/// </summary>
		/// <param name="tags">A tags must be <c>Tag</c> type</param>
		void AddTags(int[] tags, PlayersMask mask);

		/// <summary>
		/// Remove one tag from active tags list
		/// </summary>
		/// <param name="tags">A tags must be a <c>Tag</c></param>
		void RemoveTags(int[] tags, PlayersMask mask);
		
		/// <summary>
		/// Banish tags from appearing in the story flow
		/// </summary>
		/// <param name="tags">A tags must be a <c>Tag</c></param>
		void BanishTags(int[] tags, PlayersMask mask);

		void AddCounter(int hash, int value, bool valueIsCounter, char behavior, int min, int max);

		void UpdateCounter(int hash, int value, bool valueIsCounter, char operatorToUse);

		void RemoveCounter(int name);

		void AddEffectToQueue(Effect effect);
	}

	/// <summary>
	/// Object that can be used in the Unity editor to determine rules
	/// for different fiction components such as :
	/// <remarks>IConditional, IActivable and IReadeable</remarks>
	/// </summary>
	public interface IFictionObject
	{
		int[] children { get; set; }
		Tag[] hashedTags { get; set; }
		Counter[] counters { get; set; }
		Effect[] effects { get; set; }
		bool isPlayerInput { get; set; }
		byte priority { get; set; }
		bool onlyOnce { get; set; }
		PlayersMask mask { get; set; }

		/// <summary>
		/// Indicates the whether or not the object has already been used by the system
		/// </summary>
		bool used { get; }

		void Initialize(IStory story, int languageID);
		void Select();
		bool IsTagged(int tag);
		bool HasPriorityOver(IFictionObject other);

		object GetPersistentData();
		void SetPersistentData(object data);
	}

	/// <summary>
	/// An interface that defines generators for coded words in Fiction
	/// </summary>
	public interface ICodedWordsGenerator
	{
		string Generate(string word);
	}
}
