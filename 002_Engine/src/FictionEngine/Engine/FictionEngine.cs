/*
 * Runs branching, multi-player interactive fiction. A Story loads binary fiction objects from
 * Resources. Each MoveNext offers the current object's children, or the objects tagged Start, that
 * pass the current player's tags and the shared counters; these are then filtered by player masks,
 * ordered by priority, trimmed and optionally shuffled. Select marks the chosen object, plays its
 * effects, ticks delayed effects on player input and may pass the turn to the next player.
 * Per-object used state is saved to a temporary folder whenever another file is loaded, and
 * Punchline text can be expanded through FictionRegex resolvers.
 */
using FictionEngine.Engine.Effects;
using Helper.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

#region FictionEngine

namespace FictionEngine.Engine
{
/// <summary>
/// Editor-only registry of live stories; Story adds itself here only when Application.isEditor is
/// true. Unlike EngineSettings, it is not kept across scene loads.
/// </summary>
public class FictionEngineDebug : MonoBehaviour
{
	private static FictionEngineDebug m_instance;

	private List<IStory> m_stories;

	public static FictionEngineDebug instance
	{
		get
		{
			if(m_instance == null)
			{
				// Finds an existing component in the scene, or creates a GameObject named Debug;
				// AddComponent runs Awake at once, and that creates the story list.
				m_instance = GameObject.FindObjectOfType<FictionEngineDebug>();
				if(m_instance == null)
				{
					m_instance = new GameObject("Debug").AddComponent<FictionEngineDebug>();
				}
			}

			return m_instance;
		}
	}

	public List<IStory> stories
	{
		get{ return m_stories; }
	}

	void Awake()
	{
		// A second instance destroys its own GameObject, so only the first one keeps the list.
		if(m_instance == null)
		{
			m_instance = this;
		} else
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		m_stories = new List<IStory>();
	}

	public void AddStory(IStory story)
	{
		// Duplicate registrations are ignored.
		if(!m_stories.Contains(story))
		{
			m_stories.Add(story);
		}
	}
}

/// <summary>
/// Base for every story node. children holds indices into the Story's fictionObjects array;
/// hashedTags and counters are conditions checked against the current player and the counter table;
/// effects run when the object is selected.
/// </summary>
[System.Serializable]
public abstract class FictionObject : IFictionObject
{
	/// <summary>
	/// Excluded from serialization; the flag travels instead through GetPersistentData and
	/// SetPersistentData, so it survives file switches.
	/// </summary>
	[NonSerialized]
	private bool m_used;

	public int[] children { get; set; }
	public Tag[] hashedTags { get; set; }
	public Counter[] counters { get; set; }
	public Effect[] effects { get; set; }
	public bool isPlayerInput { get; set; }
	/// <summary>
	/// Higher values are offered first by Story.SortByPriority.
	/// </summary>
	public byte priority { get; set; }
	public bool onlyOnce { get; set; }
	/// <summary>
	/// Set to -1 (every bit set), so by default the object applies to all players.
	/// </summary>
	public PlayersMask mask { get; set; }
	public bool used { get{ return m_used; } }

	public FictionObject()
	{
		this.m_used = false;
		this.priority = 0;
		this.onlyOnce = false;
		this.mask = new PlayersMask();
		this.mask.value = -1;
	}

	/// <summary>
	/// Called by Story.LoadFile on each object after deserialization; it forwards the story and
	/// language to every effect.
	/// </summary>
	public virtual void Initialize(IStory story, int language)
	{
		if(this.effects != null)
		{
			for(int i = 0; i < this.effects.Length; i++)
			{
				this.effects[i].Initialize(story, language);
			}
		}
	}

	/// <summary>
	/// Only onlyOnce objects become used, and MoveNext drops used objects from later choices.
	/// </summary>
	public void Select()
	{
		if(this.onlyOnce)
		{
			this.m_used = true;
		}
	}

	/// <summary>
	/// Inverse tags are ignored here, so an inverted Start tag does not make an object a start
	/// object.
	/// </summary>
	public bool IsTagged(int tag)
	{
		if(this.hashedTags == null)
		{
			return false;
		}

		for(int i = 0; i < this.hashedTags.Length; i++)
		{
			if(!this.hashedTags[i].inverse && this.hashedTags[i].hash == tag)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The comparison is strictly greater, so SortByPriority never swaps objects of equal priority.
	/// </summary>
	public bool HasPriorityOver(IFictionObject other)
	{
		return this.priority > other.priority;
	}
	
	public virtual object GetPersistentData()
	{
		return new PersistentData(this.used);
	}
	
	public virtual void SetPersistentData(object data)
	{
		// Expects the boxed PersistentData produced by GetPersistentData; the cast throws on any
		// other type.
		PersistentData info = (PersistentData)data;
		this.m_used = info.used;
	}

	[System.Serializable]
	public struct PersistentData
	{
		public PersistentData(bool used)
		{
			this.used = used;
		}

		public bool used { get; set; }
	}
}

[System.Serializable]
public class Node : FictionObject
{}

/// <summary>
/// A condition on a story counter: hash names the counter, and CompareTo tests a live value against
/// value using symbol.
/// </summary>
[System.Serializable]
public class Counter
{
	public Counter()
	{
		this.symbol = '=';
		this.value = 0;
	}

	public int hash { get; set; }
	public char symbol { get; set; }
	public int value { get; set; }

	/// <summary>
	/// The argument is the live counter value and sits on the left: with symbol '&gt;' and value 3,
	/// a live value of 5 passes and 3 fails. Any other symbol fails.
	/// </summary>
	public bool CompareTo(int value)
	{
		switch(this.symbol)
		{
			case '=': return value == this.value;
			case '>': return value > this.value;
			case '<': return value < this.value;
			case '≥': return value >= this.value;
			case '≤': return value <= this.value;
		}

		return false;
	}
}

/// <summary>
/// Bit set of players: bit i of value stands for player index i. m_array mirrors value as a 32-bit
/// BitArray and is rebuilt whenever value changes.
/// </summary>
[System.Serializable]
public sealed class PlayersMask : ICloneable
{
	private int m_value;
	private System.Collections.BitArray m_array;

	/// <summary>
	/// Starts at -1, with all 32 bits set, so every player is included.
	/// </summary>
	public PlayersMask()
	{
		m_value = -1;
		m_array = new System.Collections.BitArray(new int[] { value });
	}

	public PlayersMask(PlayersMask other)
	{
		m_value = other.value;
		m_array = new System.Collections.BitArray(new int[] { m_value });
	}

	public int value
	{
		get{ return m_value; }
		set
		{
			if(m_value != value)
			{
				m_value = value;
				m_array = new System.Collections.BitArray(new int[] { m_value });
			}
		}
	}

	public object Clone()
	{
		return new PlayersMask(this);
	}

	/// <summary>
	/// An argument of -1 matches any mask. Indices of 32 or more are never affected, which also
	/// keeps the BitArray lookup in range.
	/// </summary>
	public bool AffectPlayer(int player)
	{
		return player == -1 || player < 32 && m_array[player];
	}

	public bool Nothing()
	{
		return this.value == 0;
	}

	public bool Everything()
	{
		return this.value == -1;
	}

	/// <summary>
	/// Lists 1-based player numbers: value 5 (bits 0 and 2) gives "Player 1, Player 3". All 32 bits
	/// set gives "All", and zero gives "None".
	/// </summary>
	public override string ToString()
	{
		string text = string.Empty;
		bool everything = true;
		for(int i = 0; i < m_array.Length; i++)
		{
			if(m_array[i])
			{
				if(!string.IsNullOrEmpty(text))
				{
					text += ", ";
				}

				text += "Player " + (i + 1);
			} else
			{
				everything = false;
			}
		}

		if(everything)
		{
			text = "All";
		}

		if(text == string.Empty)
		{
			text = "None";
		}

		return text;
	}
}

/// <summary>
/// Text node: GetText returns the stored text as is unless the dynamic flag is set; if it is,
/// FictionRegex resolves every &lt;...&gt; tag.
/// </summary>
[System.Serializable]
public class Punchline : Node
{
	private string m_text;
	private bool m_hasDynamicText;

	public Punchline()
	{
		m_text = string.Empty;
	}

	public bool neutral { get; set; }
	
	public virtual string GetText()
	{
		if(!m_hasDynamicText)
		{
			return m_text;
		}
		return FictionRegex.Substitute(m_text);
	}

	public override string ToString()
	{
		return GetText();
	}
}

/// <summary>
/// Scene-persistent singleton holding engine-wide settings read from the binary resource Fiction
/// Engine/Settings; CodedWords reads its generator type from fields.
/// </summary>
public class EngineSettings : MonoBehaviour
{
	public static EngineSettings m_instance;

	private Dictionary<string, object> m_fields;

	public static EngineSettings instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = GameObject.FindObjectOfType<EngineSettings>();
				if(m_instance == null)
				{
					m_instance = new GameObject("Engine Settings").AddComponent<EngineSettings>();
				}
			}

			return m_instance;
		}
	}

	public Dictionary<string, object> fields
	{
		get{ return m_fields; }
	}

	void Awake()
	{
		if(m_instance == null)
        {
			m_instance = this;
			// Kept across scene loads, so the settings are read once.
			DontDestroyOnLoad(this.gameObject);
		} else
        {
			DestroyImmediate(this.gameObject);
			return;
        }

		EngineSettingsContainer settings;
		// The resource is deserialized into an EngineSettingsContainer, and only its dictionary is
		// kept.
		DataManager.LoadBinaryData((Resources.Load("Fiction Engine/Settings") as TextAsset).bytes, out settings);
		m_fields = settings.fields;
	}
}

/// <summary>
/// Serializable holder for the settings dictionary as stored in the binary resource.
/// </summary>
[System.Serializable]
public class EngineSettingsContainer
{
	private Dictionary<string, object> m_fields;

	public EngineSettingsContainer()
	{
		m_fields = new Dictionary<string, object>();
	}

	public Dictionary<string, object> fields
	{
		get{ return m_fields; }
	}
}
#endregion

/// <summary>
/// Table of named integers keyed by hash. Each entry has a behaviour applied after every update:
/// 'c' clamps to [min, max], 'l' wraps around the range, and any other character leaves the value
/// alone.
/// </summary>
public class Counters
{
	private class CounterBehavior
	{
		public CounterBehavior(int value, char behavior, int min, int max)
		{
			this.value = value;
			this.behavior = behavior;
			this.min = min;
			this.max = max;
		}

		public int value  { get; set; }
		public char behavior { get; set; }
		public int min { get; set; }
		public int max { get; set; }

		/// <summary>
		/// '+', '-', '*', '÷' and '=' combine the argument with the current value. ',' and unknown
		/// operators leave the value unchanged, but the behaviour is still applied.
		/// </summary>
		public void SetValue(int value, char operatorToUse)
		{
			switch(operatorToUse)
			{
				case '+':
					this.value += value;
					break;
				case '-':
					this.value -= value;
					break;
				case '*':
					this.value *= value;
					break;
				case '÷':
					this.value /= value;
					break;
				case '=':
					this.value = value;
					break;
				case ',':
					break;
			}

			this.ApplyBehavior();
		}

		private void ApplyBehavior()
		{
			switch(behavior)
			{
				case 'c':
					this.value = Mathf.Clamp(value, min, max);
					break;
				case 'l':
					// Wraps one step past either end to the other end: with min 0 and max 9, -1
					// becomes 9, 10 becomes 0 and 12 becomes 2. Only one wrap is done, so -15
					// becomes -5 and stays outside the range.
					if(this.value < this.min)
					{
						this.value = this.max - (this.min - (this.value + 1));
					} else if(this.value > this.max)
					{
						this.value = this.min + ((this.value - 1) - this.max);
					}
					break;
			}
		}
	}

	private Dictionary<int, CounterBehavior> m_counters;

	public Counters()
	{
		m_counters = new Dictionary<int, CounterBehavior>();
	}

	/// <summary>
	/// Declares a counter once; declaring the same hash again only logs a warning. With
	/// valueIsCounter, value is read as another counter's hash, and that counter's current value (0
	/// if absent) becomes the initial value.
	/// </summary>
	public void AddCounter(int hash, int value, bool valueIsCounter, char behavior = 'n', int min = 0, int max = 0)
	{
		if(m_counters.ContainsKey(hash))
		{
			Debug.LogWarning("The key " + hash + " is already used to declare a counter.Choose another key to declare a new counter.");
			return;
		}

		if(valueIsCounter)
		{
			value = GetValueOf(value);
		}

		m_counters.Add(hash, new CounterBehavior(value, behavior, min, max));
	}

	/// <summary>
	/// valueIsCounter first resolves value from another counter. An undeclared counter is created
	/// with that value and no behaviour, and the operator is ignored, so '-' with 5 on a missing
	/// counter yields 5, not -5.
	/// </summary>
	public void UpdateCounter(int hash, int value, bool valueIsCounter, char operatorToUse = '+')
	{
		if(valueIsCounter)
		{
			value = GetValueOf(value);
		}
		if(!m_counters.ContainsKey(hash))
		{
			this.AddCounter(hash, value, false);
			return;
		}

		m_counters[hash].SetValue(value, operatorToUse);
	}

	public void RemoveCounter(int hash)
	{
		if(m_counters.ContainsKey(hash))
		{
			m_counters.Remove(hash);
		}
	}

	/// <summary>
	/// Returns false, with value -1, when the counter does not exist.
	/// </summary>
	public bool GetCounterValue(int hash, out int value)
	{
		value = -1;
		if(!m_counters.ContainsKey(hash))
		{
			return false;
		}

		value = m_counters[hash].value;

		return true;
	}

	/// <summary>
	/// Snapshot copy with values widened to float; editing it does not change the counters.
	/// </summary>
	public Dictionary<int, float> GetAllCounters()
	{
		Dictionary<int, float> counters = new Dictionary<int, float>();
		foreach(KeyValuePair<int, CounterBehavior> current in m_counters)
		{
			counters.Add(current.Key, current.Value.value);
		}

		return counters;
	}

	/// <summary>
	/// Missing counters read as 0.
	/// </summary>
	private int GetValueOf(int value)
	{
		if(!m_counters.ContainsKey(value))
		{
			return 0;
		}
		return m_counters[value].value;
	}
}

/// <summary>
/// Holds effects waiting a number of turns. Story.Select calls Update only when a player-input
/// object is chosen, so delays count player turns.
/// </summary>
public class EffectsQueue
{
	private class Info
    {
		public Info(Effect effect, byte turnsLeft)
        {
			this.effect = effect;
			this.turnsLeft = turnsLeft;
        }

		public Effect effect { get; set; }
		public byte turnsLeft { get; set; }
    }

	private List<Info> m_infos;

	public EffectsQueue()
	{
		m_infos = new List<Info>();
	}
	
	/// <summary>
	/// Adding an effect that is already waiting restarts its countdown from effect.delayed instead
	/// of queueing it twice.
	/// </summary>
	public void AddEffect(Effect effect)
	{
		bool exist = false;
		for(int i = 0; i < m_infos.Count; i++)
        {
			if(m_infos[i].effect == effect)
            {
				m_infos[i].turnsLeft = effect.delayed;
				exist = true;
				break;
            }
        }

		if(!exist)
        {
			m_infos.Add(new Info(effect, effect.delayed));
		}
	}

	public void Update()
	{
		// Runs backwards so RemoveAt does not skip entries. With delayed 2, the first Update
		// leaves 1 turn; the second plays the effect with Play(true) and removes it.
		for(int i = m_infos.Count - 1; i >= 0; i--)
		{
			m_infos[i].turnsLeft--;
			if(m_infos[i].turnsLeft <= 0)
			{
				m_infos[i].effect.Play(true);
				m_infos.RemoveAt(i);
			} 
		}
	}
}

/// <summary>
/// Serializable wrapper for an object array. Story uses it both for loaded fiction objects and for
/// saved per-object persistent data.
/// </summary>
[System.Serializable]
public sealed class ObjectsContainer
{
	public ObjectsContainer()
	{
		this.objects = new object[0];
	}

	public ObjectsContainer(object[] objects)
	{
		this.objects = objects;
	}

	public object[] objects { get; set; }
}

/// <summary>
/// Per-player tag state; an object is offered only when the current player's active tags satisfy
/// the object's tag conditions.
/// </summary>
public class Player
{
	private List<int> m_activeTags;
	private List<int> m_banTags;

	/// <summary>
	/// Hash of the Start tag, which marks entry objects; ContainsAllTags skips it, so it never has
	/// to be active on a player.
	/// </summary>
	private readonly int m_startHash = Animator.StringToHash("Start");

	public Player()
	{
		m_activeTags = new List<int>();
		m_banTags = new List<int>();
	}

	public List<int> activeTags
	{
		get{ return m_activeTags; }
	}

	public void AddTag(int tag)
	{
		// A banished tag can no longer be activated, and no method here lifts a ban.
		if(!m_activeTags.Contains(tag) && !m_banTags.Contains(tag))
		{
			m_activeTags.Add(tag);
		}
	}

	public void AddTags(int[] tags)
	{
		if(tags == null)
		{
			return;
		}

		for(int i = 0; i < tags.Length; i++)
		{
			AddTag(tags[i]);
		}
	}

	/// <summary>
	/// Banishing also removes the tag if it is active.
	/// </summary>
	public void BanishTag(int tag)
	{
		if(!m_banTags.Contains(tag))
        {
			m_banTags.Add(tag);
			RemoveTag(tag);
		}
	}

	public void BanishTags(int[] tags)
	{
		if(tags == null)
		{
			return;
		}

		for(int i = 0; i < tags.Length; i++)
		{
			BanishTag(tags[i]);
		}
	}

	public void RemoveTag(int tag)
	{
		if(m_activeTags.Contains(tag))
		{
			m_activeTags.Remove(tag);
		}
	}

	public void RemoveTags(int[] tags)
	{
		if(tags == null)
		{
			return;
		}

		for(int i = 0; i < tags.Length; i++)
		{
			RemoveTag(tags[i]);
		}
	}

	/// <summary>
	/// An inverse tag is satisfied when the hash is absent.
	/// </summary>
	public bool ContainsTag(Tag tag)
	{
		bool contains = m_activeTags.Contains(tag.hash);
		if(!tag.inverse)
		{
			return contains;
		} else
		{
			return !contains;
		}
	}

	/// <summary>
	/// Null conditions always pass; otherwise every non-Start tag must be satisfied.
	/// </summary>
	public bool ContainsAllTags(Tag[] tags)
	{
		if(tags == null)
		{
			return true;
		}

		for(int i = 0; i < tags.Length; i++)
		{
			if(tags[i].hash != m_startHash && !ContainsTag(tags[i]))
			{
				return false;
			}
		}

		return true;
	}
}

/// <summary>
/// m_guid names a per-instance temporary folder, so two stories loading the same file keep separate
/// saved state.
/// </summary>
public class Story : IStory
{
	public static Story current;

	private IFictionObject		m_current;
	private string m_currentFile;
	/// <summary>
	/// When true, MoveNext shuffles the final choices.
	/// </summary>
	private bool					m_randomize;

	private IFictionObject[]	m_fictionObjects;

	private Player[]			m_players;
	private byte				m_playerID;
	private Player				m_player;

	private Counters			m_counters;
	private EffectsQueue		m_queue;

	private int m_currentLang;
	private bool m_justLoadedNewFile;

	private string m_guid;

	private readonly int m_startHash = Animator.StringToHash("Start");

	public Story(string file, int lang, int maxPunchlines)
	{
		this.Initialize(file, lang);
		m_randomize = true;
		this.maxPunchlines = maxPunchlines;
		m_guid = System.Guid.NewGuid().ToString();
	}

	public Story(string file, int lang, int maxPunchlines, bool randomizeAnswers)
	{
		this.Initialize(file, lang);
		m_randomize = randomizeAnswers;
		this.maxPunchlines = maxPunchlines;
		m_guid = System.Guid.NewGuid().ToString();
	}

	/// <summary>
	/// Players must exist before objects are loaded, so LoadInfo runs before LoadFile. The first
	/// player starts.
	/// </summary>
	private void Initialize(string file, int lang)
	{
		LoadInfo(file);
		LoadFile(file, lang);

		switchPlayerNextTurn = true;
		m_current = null;
		m_playerID = 0;
		m_player = m_players[m_playerID];
		m_counters = new Counters();
		m_queue = new EffectsQueue();
		m_currentLang = lang;

		if(Application.isEditor)
		{
			FictionEngineDebug.instance.AddStory(this);
		}
	}

	public System.Action<IStory, IFictionObject, IFictionObject[]> DebugCallback { get; set; }
	public int maxPunchlines { get; set; }
	public bool switchPlayerNextTurn { get; set; }
	public IFictionObject[] fictionObjects { get{ return m_fictionObjects; } }
	public Player[] players { get{ return m_players; } }
	public Counters counters { get{ return m_counters; }}
	public byte currentPlayer { get{ return m_playerID; } }
	public int currentLang { get { return m_currentLang; } }
	public bool justLoadedNewFile { get { return m_justLoadedNewFile; } }


	/// <summary>
	/// Last segment of a '/'-separated path: "Chapter1/Intro" gives "Intro".
	/// </summary>
	private string GetFileName(string file)
    {
		string[] parts = file.Split('/');
		return parts[parts.Length - 1];
	}

	/// <summary>
	/// Reads only the player count from Files/{file}/{name}_infos and creates that many empty
	/// players; a missing resource throws.
	/// </summary>
	protected void LoadInfo(string file)
	{
        string name = GetFileName(file);
		TextAsset textAsset = Resources.Load("Fiction Engine/Files/" + file + "/" + name + "_infos") as TextAsset;
		if(textAsset == null)
		{
			throw new Exception(string.Format("File is missing : Fiction Engine/Files/{0}/{1}_infos.bytes", file, name));
		}

		Infos infos;
		DataManager.LoadBinaryData(textAsset.bytes, out infos);
		m_players = new Player[infos.players];
		for(int i = 0; i < m_players.Length; i++)
		{
			m_players[i] = new Player();
		}
	}

	/// <summary>
	/// Saves the used flags of the file being left, then loads Files/{file}/{name}_{lang},
	/// initializes every object, and restores any state this story saved earlier for the new file.
	/// For "Chapter1/Intro" and lang 0, the resource is Fiction Engine/Files/Chapter1/Intro/Intro_0
	/// and the state file is Chapter1-Intro.bytes.
	/// </summary>
	public void LoadFile(string file, int lang)
	{
		this.SaveFictionData();

		string name = GetFileName(file);
		TextAsset textAsset = Resources.Load("Fiction Engine/Files/" + file + "/" + name + "_" + lang) as TextAsset;
		if(textAsset == null)
		{
			throw new Exception(string.Format("File is missing : Fiction Engine/Files/{0}/{1}.bytes", file, name));
		}

		ObjectsContainer data;
		DataManager.LoadBinaryData(textAsset.bytes, out data);
		// The deserialized array must hold IFictionObject instances, or the cast throws.
		m_fictionObjects = (IFictionObject[])data.objects;
		for(int i = 0; i < m_fictionObjects.Length; i++)
        {
			m_fictionObjects[i].Initialize(this, lang);
        }

		// Clearing the current object makes the next MoveNext offer Start objects of the new file.
		m_current = null;

		m_justLoadedNewFile = true;

		m_currentFile = file.Replace('/', '-');

		this.LoadFictionData();
	}

	private void SaveFictionData()
	{
		// Skipped before any file has been loaded. Data is stored by object index, so restoring
		// relies on the file yielding objects in the same order.
		if(!string.IsNullOrEmpty(m_currentFile))
		{
			ObjectsContainer data = new ObjectsContainer();
			data.objects = new object[m_fictionObjects.Length];
			for(int i = 0; i < m_fictionObjects.Length; i++)
            {
				data.objects[i] = m_fictionObjects[i].GetPersistentData();
            }

			if (!System.IO.Directory.Exists(TemporaryFolder.instance.path + m_guid + "/"))
				System.IO.Directory.CreateDirectory(TemporaryFolder.instance.path + m_guid + "/");
			DataManager.SaveBinaryData(TemporaryFolder.instance.path + m_guid + "/" + m_currentFile + ".bytes", data);
		}
	}

	private void LoadFictionData()
	{
		if(!string.IsNullOrEmpty(m_currentFile) && System.IO.File.Exists(TemporaryFolder.instance.path + m_guid + "/" + m_currentFile + ".bytes"))
		{
			ObjectsContainer data = new ObjectsContainer();
			DataManager.LoadBinaryData(TemporaryFolder.instance.path + m_guid + "/" + m_currentFile + ".bytes", out data);
			for(int i = 0; i < m_fictionObjects.Length; i++)
            {
				m_fictionObjects[i].SetPersistentData(data.objects[i]);
            }
		}
	}

	/// <summary>
	/// Selecting the current object again does nothing. Otherwise the object is marked, the delayed
	/// queue ticks only for player input, its effects play, and the turn may pass.
	/// </summary>
	public void Select(IFictionObject obj)
	{
		if(obj == m_current)
		{
			return;
		}
		obj.Select();
		m_current = obj;
		
		if(m_current != null && m_current.isPlayerInput)
		{
			m_queue.Update();
		}

		if(obj.effects != null)
		{
			for(int i = 0; i < obj.effects.Length; i++)
			{
				obj.effects[i].Play();
			}
		}

		SwitchPlayers();
	}

	/// <summary>
	/// Only player-input selections pass the turn, and only when there is more than one player.
	/// switchPlayerNextTurn is reset to true every time, so clearing it suppresses exactly one
	/// switch.
	/// </summary>
	private void SwitchPlayers()
	{
		if(m_current != null && m_current.isPlayerInput)
		{
			if(m_players.Length > 1 && switchPlayerNextTurn)
			{
				NextPlayer();
			}
		}
		switchPlayerNextTurn = true;
	}

	/// <summary>
	/// Cycles through player indices, wrapping to 0 after the last.
	/// </summary>
	private void NextPlayer()
	{
		m_playerID++;
		if(m_playerID >= m_players.Length)
		{
			m_playerID = 0;
		}
		m_player = m_players[m_playerID];
	}

	/// <summary>
	/// Sets Story.current, which CodedWords needs. Candidates are the Start objects when nothing is
	/// selected; otherwise they are the current object's children, looked up by index. Used or
	/// invalid ones are removed, masks may move the turn to another player, and the rest are
	/// sorted, cut to maxPunchlines and optionally shuffled.
	/// </summary>
	public IFictionObject[] MoveNext()
	{
		Story.current = this;

		m_justLoadedNewFile = false;

		List<IFictionObject> potentialChildren;
		if(m_current == null)
		{
			potentialChildren = this.GetObjectsWithTag(m_startHash).ToList();
		} else
		{
			potentialChildren = new List<IFictionObject>();
			for(int i = 0; i < m_current.children.Length; i++)
            {
				potentialChildren.Add(m_fictionObjects[m_current.children[i]]);
            }
		}

		for(int i = potentialChildren.Count - 1; i >= 0; i--)
        {
			if(potentialChildren[i].used || !this.IsValid(potentialChildren[i]))
            {
				potentialChildren.RemoveAt(i);
            }
        }

		this.ManageMasks(potentialChildren);

		// Sorting comes before truncation, so the highest-priority choices survive the cut.
		this.SortByPriority(ref potentialChildren);

		if(potentialChildren.Count > this.maxPunchlines)
        {
			potentialChildren.RemoveRange(this.maxPunchlines, potentialChildren.Count - this.maxPunchlines);
        }

		if(m_randomize)
		{
			this.Randomize(ref potentialChildren);
		}

		if(Application.isEditor && DebugCallback != null)
        {
			DebugCallback(this, m_current, potentialChildren.ToArray());
        }

		return potentialChildren.ToArray();
	}

	private IFictionObject[] GetObjectsWithTag(int tag)
	{
		List<IFictionObject> result = new List<IFictionObject>();

		for(int i = 0; i < m_fictionObjects.Length; i++)
		{
			if(m_fictionObjects[i].IsTagged(tag) && this.IsValid(m_fictionObjects[i]))
			{
				result.Add(m_fictionObjects[i]);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Valid when the current player's tags match and every counter condition holds.
	/// </summary>
	private bool IsValid(IFictionObject obj)
	{
		return this.TagsAreOk(obj) && CountersAreOk(obj);
	}

	private bool TagsAreOk(IFictionObject obj)
	{
		return m_player.ContainsAllTags(obj.hashedTags);
	}
	
	/// <summary>
	/// Every listed counter must exist and pass its comparison.
	/// </summary>
	private bool CountersAreOk(IFictionObject obj)
	{
		if(obj.counters == null)
		{
			return true;
		}
		
		for(int i = 0; i < obj.counters.Length; i++)
		{
			int value;
			if(m_counters.GetCounterValue(obj.counters[i].hash, out value))
			{
				if(!obj.counters[i].CompareTo(value))
				{
					return false;
				}
			} else
			{
				//To be valid, all counters mush be present in the system
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// If every candidate is player input and none applies to the current player, the turn moves on
	/// and the check repeats. Otherwise, player-input candidates not meant for the current player
	/// are dropped, while narrative candidates stay. Example: with two players, player 0 current
	/// and all choices masked to player 1, the turn passes to 1 and every choice is kept.
	/// </summary>
	private void ManageMasks(List<IFictionObject> objs, int turns = 0)
	{
		bool pass = true;
		for(int i = 0; i < objs.Count; i++)
        {
			if(objs[i].isPlayerInput)
			{
				if(objs[i].mask.AffectPlayer(m_playerID))
				{
					pass = false;
				}
			} else
			{
				pass = false;
			}

			if(!pass)
			{
				break;
			}
        }

		// turns bounds the recursion to one full cycle of players, and an empty list never moves
		// the turn.
		if(pass && objs.Count > 0 && turns < m_players.Length)
		{
			this.NextPlayer();
			this.ManageMasks(objs, turns + 1);
		} else
        {
			for(int i = objs.Count - 1; i >= 0; i--)
			{
				if(objs[i].isPlayerInput && !objs[i].mask.AffectPlayer(m_playerID))
				{
					objs.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Fisher-Yates shuffle. The global Unity random state is saved and restored, so the shuffle
	/// does not advance the sequence other code draws from.
	/// </summary>
	private void Randomize(ref List<IFictionObject> objs)
	{
		if(objs.Count < 2)
		{
			return;
		}
		
		UnityEngine.Random.State state = UnityEngine.Random.state;
		for(int i = objs.Count - 1; i >= 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			IFictionObject outcome = objs[i];
			objs[i] = objs[j];
			objs[j] = outcome;
		}
		UnityEngine.Random.state = state;
	}

	/// <summary>
	/// Orders by descending priority by swapping any later, higher-priority object forward:
	/// priorities [1, 3, 2] become [3, 1, 2], then [3, 2, 1]. Equal priorities are not guaranteed
	/// to keep their order.
	/// </summary>
	private void SortByPriority(ref List<IFictionObject> objs)
	{
		if(objs.Count < 2)
		{
			return;
		}

		for(int i = 0; i < objs.Count; i++)
		{
			for(int j = i; j < objs.Count; j++)
			{
				if(objs[j].HasPriorityOver(objs[i]))
				{
					IFictionObject tmp = objs[i];
					objs[i] = objs[j];
					objs[j] = tmp;
				}
			}
		}
	}

	/// <summary>
	/// Applies to each player whose index bit is set in mask; the same holds for RemoveTags and
	/// BanishTags below.
	/// </summary>
	public void AddTags(int[] tags, PlayersMask mask)
	{
		for(int i = 0; i < m_players.Length; i++)
		{
			if(mask.AffectPlayer(i))
			{
				m_players[i].AddTags(tags);
			}
		}
	}

	public void RemoveTags(int[] tags, PlayersMask mask)
	{
		for(int i = 0; i < m_players.Length; i++)
		{
			if(mask.AffectPlayer(i))
			{
				m_players[i].RemoveTags(tags);
			}
		}
	}

	public void BanishTags(int[] tags, PlayersMask mask)
	{
		for(int i = 0; i < m_players.Length; i++)
		{
			if(mask.AffectPlayer(i))
			{
				m_players[i].BanishTags(tags);
			}
		}
	}

	public void AddCounter(int hash, int value, bool valueIsCounter, char behavior = 'n', int min = 0, int max = 0)
	{
		m_counters.AddCounter(hash, value, valueIsCounter, behavior, min, max);
	}

	public void UpdateCounter(int hash, int value, bool valueIsCounter, char operatorToUse)
	{
		m_counters.UpdateCounter(hash, value, valueIsCounter, operatorToUse);
	}

	/// <summary>
	/// Returns -1 for an undeclared counter.
	/// </summary>
	public int GetCounterValue(int hash)
	{
		int val;
		m_counters.GetCounterValue(hash, out val);
		return val;
	}

	public void RemoveCounter(int hash)
	{
		m_counters.RemoveCounter(hash);
	}

	public void AddEffectToQueue(Effect effect)
	{
		m_queue.AddEffect(effect);
	}

	/// <summary>
	/// Compares by reference and returns -1 when obj is not among the loaded objects.
	/// </summary>
	private int IndexOf(IFictionObject obj)
	{
		for(int i = 0; i < m_fictionObjects.Length; i++)
		{
			if(obj == m_fictionObjects[i])
			{
				return i;
			}
		}

		return -1;
	}
}

/// <summary>
/// One named word with per-language translations read from XML, plus a coded form shown until a
/// translation is chosen.
/// </summary>
public class CodedWord
{
	private string m_key;
	private string m_coded;
	private string m_currentTrad;
	private string[] m_traductions;

	public CodedWord(XmlNode node, string coded, int lang)
	{
		m_coded = coded;
		m_key = node["key"].InnerText;
		// Sized by the value count of the first language entry. If no entry matches lang, every
		// slot stays null.
		m_traductions = new string[node["values"].FirstChild.ChildNodes.Count];
		int i = 0;
		foreach(XmlNode values in node["values"])
		{
			if(i == lang)
			{
				int j = 0;
				foreach(XmlNode child in values)
				{
					m_traductions[j++] = child.InnerText;
				}
				break;
			}
			i++;
		}
	}

	public string key { get{ return m_key; } }
	public string coded { get{ return m_coded; } }
	public string trad { get{ return m_currentTrad; } }
	public string[] values { get { return m_traductions; } }

	/// <summary>
	/// Falls back to the coded form until SetTraduction picks a non-empty translation.
	/// </summary>
	public string GetValue()
	{
		if(!string.IsNullOrEmpty(this.trad))
		{
			return this.trad;
		} else
		{
			return this.coded;
		}
	}

	public void SetTraduction(int index)
	{
		// Out-of-range indices are clamped: index 5 with three translations picks the third.
		m_currentTrad = m_traductions[Mathf.Clamp(index, 0, m_traductions.Length - 1)];
	}
}

/// <summary>
/// Scene singleton holding the coded words read from the XML resource Fiction Engine/CodedWords.
/// </summary>
public class CodedWords : MonoBehaviour
{
	private static CodedWords s_instance;

	private CodedWord[] m_words;
	private ICodedWordsGenerator m_generator;
	
	public static CodedWords instance
	{
		get
		{
			if(s_instance == null)
			{
				s_instance = GameObject.FindObjectOfType<CodedWords>();
				if(s_instance == null)
				{
					s_instance = new GameObject("Coded Words").AddComponent<CodedWords>();
				}
			}

			return s_instance;
		}
	}

	/// <summary>
	/// Static loader independent of the singleton: words get an empty coded form and only the first
	/// language, so neither the generator nor Story.current is needed.
	/// </summary>
	public static CodedWord[] Get()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("Fiction Engine/CodedWords");
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(textAsset.text);
		XmlNode node = doc.SelectSingleNode("/CodedWordsContainer/words");
		CodedWord[] words = new CodedWord[node.ChildNodes.Count];
		int i = 0;
		foreach(XmlNode child in node)
		{
			words[i++] = new CodedWord(child, string.Empty, 0);
		}

		return words;
	}

	void Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
		} else
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		// The generator type comes from EngineSettings, which must hold a Type under this key.
		m_generator = Activator.CreateInstance(EngineSettings.instance.fields["Coded Words Generator Type"] as Type) as ICodedWordsGenerator;	

		TextAsset textAsset = Resources.Load<TextAsset>("Fiction Engine/CodedWords");
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(textAsset.text);
		XmlNode node = doc.SelectSingleNode("/CodedWordsContainer/words");
		m_words = new CodedWord[node.ChildNodes.Count];
		int i = 0;
		foreach(XmlNode child in node)
		{
			// Reads Story.current.currentLang, so a story must have run MoveNext before this
			// component wakes.
			m_words[i++] = new CodedWord(child, this.GenerateCoded(child["key"].InnerText), Story.current.currentLang);
        }
	}

	/// <summary>
	/// The first matching key wins; unknown keys give an empty string.
	/// </summary>
	public string GetWordValue(string key)
	{
		for(int i = 0; i < m_words.Length; i++)
		{
			if(m_words[i].key == key)
			{
				return m_words[i].GetValue();
			}
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Updates every word with this key.
	/// </summary>
	public void UpdateTraduction(string key, int index)
	{
		for(int i = 0; i < m_words.Length; i++)
		{
			if(m_words[i].key == key)
			{
				m_words[i].SetTraduction(index);
			}
		}
	}


	private string GenerateCoded(string from)
	{
		return m_generator.Generate(from);
	}
}

/// <summary>
/// Replaces each &lt;...&gt; tag in a text through resolvers that are set up lazily on the first
/// Substitute call.
/// </summary>
public static class FictionRegex
{
	private static bool s_initialized = false;
	
	private static string s_pattern = "<[^>]+>";
	private static MatchEvaluator s_evaluator;
	private static FictionMatchResolver[] s_resolvers;

	private static void Init()
	{
		if(s_evaluator == null)
		{
			s_evaluator = Apply;
		}
		if(s_resolvers == null)
		{
			// Resolver instances are gathered once by AppUtility.GetSubClassInstancesOf for
			// FictionMatchResolver in this namespace and assembly.
			s_resolvers = AppUtility.GetSubClassInstancesOf<FictionMatchResolver>("FictionEngine.Engine", "Assembly-CSharp");
		}
		s_initialized = true;
	}

	public static string Substitute(string input)
	{
		if(!s_initialized)
		{
			Init();
		}
		return Regex.Replace(input, s_pattern, s_evaluator);
	}

	private static string Apply(Match match)
    {
		// Splits the whole tag, brackets included, on spaces; the second token is the resolver
		// type. For "<word 2 name>" the tokens are "<word", "2" and "name>", and the first
		// resolver with type 2 gets all three. A tag with no matching resolver is removed.
		string[] values = match.Value.Split(' ');
		int type = int.Parse(values[1]);
		for(int i = 0; i < s_resolvers.Length; i++)
        {
			if(type == s_resolvers[i].type)
            {
				return s_resolvers[i].Resolve(values);
            }
        }

		return string.Empty;
    }
}

/// <summary>
/// Subclasses set m_type to choose which tags they resolve.
/// </summary>
public abstract class FictionMatchResolver
{
	protected int m_type;
	
	public abstract string Resolve(string[] parameters);

	public int type { get{ return m_type; } }
}

/// <summary>
/// Marker attribute for fields only; as a PropertyAttribute, a Unity property drawer can pick it
/// up.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class GameTextAttribute : PropertyAttribute{}
}
