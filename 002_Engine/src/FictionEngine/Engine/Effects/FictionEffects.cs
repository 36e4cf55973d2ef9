using UnityEngine;
using System;
using FictionEngine.Engine.Effects;
using System.Reflection;
using Random=UnityEngine.Random;

namespace FictionEngine.Engine.Effects
{
	/// <summary>
	/// Represents a generic effect that can be played on objects and tagged with priority
	/// <remarks>To create custom effect just extend this class and override the Behavior() method</remarks>
	/// </summary>
	[Serializable]
	public abstract class Effect : System.ICloneable
	{
		[NonSerialized]
		private IStory m_story = null;

		public byte delayed { get; set; }
		
		protected IStory story
		{
			get
			{
				return m_story;
			}
		}

		public virtual void Initialize(IStory story, int language)
		{
			m_story = story;
		}

		public void Play()
		{
			Play(false);
		}

		public void Play(bool ignoreDelay)
		{
			if (delayed == 0 || ignoreDelay)
			{
				Behavior();
			}
			else
			{
				story.AddEffectToQueue(this);
			}
		}

		protected virtual void Behavior() { }

		public object Clone()
		{
			return CreateCopy();
		}

		/// <summary>
		/// Copy an Effect using reflection to create a new instance detached of changes
		/// This one can be useful to create effects based on object instance variable ot to 
		/// redistribue one effect
		/// </summary>
		private object CreateCopy()
		{
			object copy = Activator.CreateInstance(this.GetType());
			copy = CopyProperties(this, copy);
			copy = CopyFields(this, copy);
			return copy;
		}

		/// <summary>
		/// Copy properties from an object to another
		/// </summary>
		private object CopyProperties(object from, object to)
		{
			to = to ?? Activator.CreateInstance(from.GetType());
			if (from.GetType() != to.GetType())
			{
				Debug.LogError("Can't copy properties because types are not the same");
				return null;
			}
			
			PropertyInfo[] properties = from.GetType().GetProperties();
			for (int i = 0; i < properties.Length; i++)
			{
				if (properties[i].PropertyType.IsPrimitive || properties[i].PropertyType == typeof(string))
				{
					properties[i].SetValue(to, properties[i].GetValue(from, null), null);
				}
				else if (properties[i].PropertyType.IsArray)
				{
					properties[i].SetValue(to, ((Array)properties[i].GetValue(from, null)).Clone(), null);
				}
				else
				{
					properties[i].SetValue(to, CopyProperties(properties[i].GetValue(from, null), properties[i].GetValue(to, null)), null);
				}
			}
			
			return to;
		}

		/// <summary>
		/// Copy fields from an object to another
		/// </summary>
		private object CopyFields(object from, object to)
		{
			if (from.GetType() != to.GetType())
			{
				Debug.LogError("Can't copy fields because types are not the same");
				return null;
			}
			
			FieldInfo[] fields = from.GetType().GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				if (fields[i].FieldType.IsPrimitive || fields[i].FieldType == typeof(string))
				{
					fields[i].SetValue(to, fields[i].GetValue(from));
				}
				else if (fields[i].FieldType.IsArray )
				{
					fields[i].SetValue(to, ((Array)fields[i].GetValue(from)).Clone());
				}
				else
				{
					fields[i].SetValue(to, CopyProperties(fields[i].GetValue(from), fields[i].GetValue(to)));
				}
			}
			
			return to;
		}
	}

	/// <summary>
	/// Prevent the system to switch player at the end to the turn
	/// </summary>
	[Serializable]
	public class PreventPlayerSwitch : Effect
	{
		public PreventPlayerSwitch(){}

		protected override void Behavior()
		{
			base.Behavior();
			story.switchPlayerNextTurn = false;
		}
	}

	/// <summary>
	/// Changes the maximum of punchlines arround a punchline
	/// </summary>
	[Serializable]
	public class SetMaxPunchlines : Effect
	{
		public SetMaxPunchlines() { number = 4; }

		/// <summary>
		/// Number of punchlines
		/// </summary>
		public int number { get; set; }
		
		protected override void Behavior()
		{
			base.Behavior();
			story.maxPunchlines = number;
		}
	}

	/// <summary>
	/// Activate defined tags
	/// </summary>
	[Serializable]
	public class ActivateTags : Effect
	{
		public int[] hashedTags { get; set; }
		public PlayersMask mask { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			story.AddTags(hashedTags, mask);
		}
	}

	/// <summary>
	/// Activate defined tags randomly
	/// </summary>
	[Serializable]
	public class ActivateTagsRandom : Effect
	{
		public int[] hashedTags { get; set; }
		public float percent { get; set; }
		public PlayersMask mask { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			if (percent >= Random.value) story.AddTags(hashedTags, mask);
		}
	}

	/// <summary>
	/// Activate defined tags amongst some
	/// </summary>
	[Serializable]
	public class ActivateTagsAmongst : Effect
	{
		public int[] hashedTags { get; set; }
		public int number;
		public PlayersMask mask;

		protected override void Behavior()
		{
			base.Behavior();

			int[] map = new int[hashedTags.Length];
			for (int i = 0; i < map.Length; i++) map[i] = i;
			for (int i = 0; i < map.Length; i++)
			{
				int p = Random.Range(i, map.Length);
				int mem = map[i];
				map[i] = map[p];
				map[p] = mem;
			}

			int max = Mathf.Min(number, hashedTags.Length);
			int[] tags = new int[max];
			for (int i = 0; i < max; i++)
				tags[i] = hashedTags[map[i]];
		
			story.AddTags(tags, mask);
		}
	}

	/// <summary>
	/// Deactivate defined tags
	/// </summary>
	[Serializable]
	public class DeactivateTags : Effect
	{
		public int[] hashedTags { get; set; }
		public PlayersMask mask { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			story.RemoveTags(hashedTags, mask);
		}
	}
	
	/// <summary>
	/// Deactivate defined tags randomly
	/// </summary>
	[Serializable]
	public class DeactivateTagsRandom : Effect
	{
		public int[] hashedTags { get; set; }
		public float percent { get; set; }
		public PlayersMask mask { get; set; }
		
		protected override void Behavior()
		{
			base.Behavior();
			if (percent >= Random.value) story.RemoveTags(hashedTags, mask);
		}
	}

	/// <summary>
	/// Deactivate defined tags amongst some
	/// </summary>
	[Serializable]
	public class DeactivateTagsAmongst : Effect
	{
		public int[] hashedTags { get; set; }
		public int number { get; set; }
		public PlayersMask mask { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			
			int[] map = new int[hashedTags.Length];
			for (int i = 0; i < map.Length; i++) map[i] = i;
			for (int i = 0; i < map.Length; i++)
			{
				int p = Random.Range(i, map.Length);
				int mem = map[i];
				map[i] = map[p];
				map[p] = mem;
			}
			
			int max = Mathf.Min(number, hashedTags.Length);
			int[] tags = new int[max];
			for (int i = 0; i < max;i++)
				tags[i] = hashedTags[map[i]];
			
			story.RemoveTags(tags, mask);
		}
	}

	/// <summary>
	/// Banish tags from appearing in the story flow
	/// </summary>
	[Serializable]
	public class BanishTags : Effect
	{
		public int[] hashedTags { get; set; }
		public PlayersMask mask { get; set; }
		protected override void Behavior()
		{
			base.Behavior();
			story.BanishTags(hashedTags, mask);
		}
	}

	/// <summary>
	/// Activate defined counter
	/// </summary>
	[Serializable]
	public class ActivateCounter : Effect
	{
		public ActivateCounter() { behavior = 'n'; }

		/// <summary>
		/// String hash of the counter name
		/// </summary>
		public int hash { get; set; }

		/// <summary>
		/// Initial value of the counter, or name hash of the counter
		/// which value will be used
		/// </summary>
		public int effectValue { get; set; }

		/// <summary>
		/// Specify if effectValue should be used as value or counter name
		/// </summary>
		public bool valueIsCounter { get; set; }

		/// <summary>
		/// The behaviour of the counter :
		/// 'n' -> normal behaviour (name only counter, no limits)
		/// 'l' -> loops (name only + max value, when max value is reach, it resets to min or 0);
		/// 'c' -> clamps (name only + max value | name + min + max , when max (or min) is reach, it stops incrementing)
		/// </summary>
		public char behavior { get; set; }

		/// <summary>
		/// Minium value of the counter
		/// <remarks>Only used if the behavior is set to loop or clamp</remarks>
		/// </summary>
		public int min { get; set; }

		/// <summary>
		/// Maximum value of the counter
		/// <remarks>Only used if the behavior is set to loop or clamp</remarks>
		/// </summary>
		public int max { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			story.AddCounter(hash, effectValue, valueIsCounter, behavior, min, max);
		}
	}

	/// <summary>
	/// Update a counter value
	/// </summary>
	[Serializable]
	public class UpdateCounter : Effect
	{
		public UpdateCounter() { }

		/// <summary>
		/// String hash of the counter name
		/// </summary>
		public int hash { get; set; }

		/// <summary>
		/// If used with the operator, name of the counter which
		/// value will be used as operand
		/// </summary>
		public int effectValue { get; set; }

		/// <summary>
		/// The operator used to update the value (+, -, =, *, /)
		/// </summary>
		public char operatorToUse { get; set; }

		/// <summary>
		/// Specify if effectValue should be used as value or counter name
		/// </summary>
		public bool valueIsCounter { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			story.UpdateCounter(hash, effectValue, valueIsCounter, operatorToUse);
		}
	}

	/// <summary>
	/// Remove defined counter
	/// </summary>
	[Serializable]
	public class DeactivateCounters : Effect
	{
		/// <summary>
		/// List of hashed name of the counter to remove
		/// </summary>
		public int[] hashedCounters { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			for (int i = 0; i < hashedCounters.Length; i++)
			{
				story.RemoveCounter(hashedCounters[i]);
			}
		}
	}
	
	/// <summary>
	/// Load a story file by playing this effect
	/// </summary>
	[Serializable]
	public class LoadFile : Effect
	{
		public string file;

		public LoadFile() { file = String.Empty; }

		protected override void Behavior()
		{
			base.Behavior();
			story.LoadFile(file, story.currentLang);
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
	}

	/// <summary>
	/// Update a coded words traduction value
	/// </summary>
	[Serializable]
	public class UpdateCodedWord : Effect
	{
		public UpdateCodedWord() { }

		/// <summary>
		/// Key of the coded word
		/// </summary>
		public string key { get; set; }

		/// <summary>
		/// Index of the word in the list of traduction
		/// </summary>
		public int index { get; set; }

		protected override void Behavior()
		{
			base.Behavior();
			CodedWords.instance.UpdateTraduction(key, index);
		}
	}
}
