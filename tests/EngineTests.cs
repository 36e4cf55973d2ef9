/*
 * Tests the story engine end to end. Punchlines are built with the small helpers P, T, If and Set,
 * written by Write as the binary files a Story reads from Resources/Fiction Engine/Files under the
 * test's base directory, and then played by asking MoveNext and calling Select, as a host would.
 * Other tests run effects directly with Play, or call Counters, resolvers and the settings
 * singleton on their own. Some state lives beyond a single test: the story files on disk,
 * CodedWords.instance, EngineSettings.instance and its fields, and Application.isEditor. Tests
 * that change this state reset or restore it (FreshWords, try/finally).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FictionEngine.Engine;
using FictionEngine.Engine.Effects;
using FictionEngine.Engine.Generators;
using FictionEngine.Engine.MatchResolvers;
using Helper.Serialization;
using Helper.Utilities;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EngineTests
{
	/// <summary>
	/// Tags, counters, token types and tag conditions are all matched by this hash, so every name a
	/// test uses goes through H.
	/// </summary>
	static int H(string name) { return Animator.StringToHash(name); }
	static int[] Hs(params string[] names) { return names.Select(H).ToArray(); }
	static PlayersMask Mask(int value) { return new PlayersMask { value = value }; }
	/// <summary>
	/// Builds the dynamic text token "&lt;w typeHash key &gt;". Its parts are separated by single
	/// spaces, which is how the resolver test later splits a token into pieces.
	/// </summary>
	static string Tok(string type, string key) { return "<w " + H(type) + " " + key + " >"; }

	// A punchline as the authoring tool writes it.
	static Punchline P(string text, bool input = false, int[] children = null, params Effect[] effects)
	{
		// A null children list becomes an empty array, so a punchline given no children leads
		// nowhere once it is played.
		Punchline p = new Punchline { isPlayerInput = input, children = children ?? new int[0], effects = effects };
		// The text and the dynamic flag are private fields, written through Scene.Set just as the
		// authoring tool's data would carry them.
		Scene.Set(p, "m_text", text);
		// The flag is true exactly when the text holds a "<w " token, which mirrors what the tool
		// stores.
		Scene.Set(p, "m_hasDynamicText", text.Contains("<w "));
		return p;
	}

	// Tags of an object; "!name" is an inverse tag.
	static Punchline T(Punchline p, params string[] tags)
	{
		// "!key" gives the hash of "key" with inverse true, and "key" gives the same hash with
		// inverse false. t[0] needs a non-empty tag name.
		p.hashedTags = tags.Select(t => new Tag { hash = H(t.TrimStart('!')), inverse = t[0] == '!' }).ToArray();
		return p;
	}

	static Punchline If(Punchline p, string counter, char symbol, int value)
	{
		// Replaces any existing conditions with this single comparison, for example gold ≥ 12.
		p.counters = new[] { new Counter { hash = H(counter), symbol = symbol, value = value } };
		return p;
	}

	/// <summary>
	/// Mask -1 means every player. As the mask text test shows, bit i stands for player i+1, so 5
	/// means players 1 and 3. The defaults give no priority and allow unlimited use.
	/// </summary>
	static Punchline Set(Punchline p, int mask = -1, byte priority = 0, bool onlyOnce = false)
	{
		p.mask = Mask(mask);
		p.priority = priority;
		p.onlyOnce = onlyOnce;
		return p;
	}

	// Writes a story's files as the shipped data is made.
	static string Write(string name, int players, int lang, params IFictionObject[] objects)
	{
		// The folder and file names (name_infos.bytes and name_<lang>.bytes) are the ones the
		// engine looks for, as the missing-file message in a later test shows.
		string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Fiction Engine", "Files", name);
		Directory.CreateDirectory(folder);
		DataManager.SaveBinaryData(Path.Combine(folder, name + "_infos.bytes"), new Infos { players = (short)players });
		// All objects go into one container in the given order, so each object's index is the
		// child number that other punchlines refer to.
		DataManager.SaveBinaryData(Path.Combine(folder, name + "_" + lang + ".bytes"), new ObjectsContainer(objects));
		return name;
	}

	static Story Make(string name, int players, params IFictionObject[] objects)
	{
		// Opens language 0 with a limit of ten choices and no shuffling. Later tests that pass 2
		// and true show that these two arguments are the choice limit and the shuffle switch.
		return new Story(Write(name, players, 0, objects), 0, 10, false);
	}

	static string Texts(IFictionObject[] objects) { return string.Join("|", objects.Select(o => o.ToString())); }

	// The host's turn: asks the next objects and selects the one of that text.
	static void Choose(Story story, string text) { story.Select(story.MoveNext().First(o => o.ToString() == text)); }

	/// <summary>
	/// Runs effects straight on the story, outside any turn. Initialize has to come before Play so
	/// that each effect knows its story and language.
	/// </summary>
	static void Play(IStory story, params Effect[] effects)
	{
		foreach(Effect effect in effects)
		{
			effect.Initialize(story, story.currentLang);
			effect.Play();
		}
	}

	/// <summary>
	/// Counts how many of the given tags the player has active, from 0 up to tags.Length.
	/// </summary>
	static int Has(Story story, int player, params string[] tags) { return tags.Count(t => story.players[player].activeTags.Contains(H(t))); }

	// The next CodedWords.instance is a fresh one, its words unrevealed, in Story.current's language.
	static void FreshWords()
	{
		// Destroying the object makes the next access to the instance build a new one, with no
		// words revealed.
		CodedWords words = Object.FindObjectOfType<CodedWords>();
		if(words != null) Object.DestroyImmediate(words.gameObject);
	}

	[Fact]
	public void Story_PlaysStartThenChildren_AndPlayerInputPassesTheTurn()
	{
		// "Hello" is offered first because it carries the Start tag. Its children are both player
		// input, and choosing one moves the turn from player 0 to player 1. "Right" has no
		// children, so the last MoveNext offers nothing.
		Story s = Make("E_Play", 2, T(P("Hello", false, new[] { 1, 2 }), "Start"), P("Left", true), P("Right", true));
		Choose(s, "Hello");
		IFictionObject[] next = s.MoveNext();
		Assert.Equal("Left|Right", Texts(next));
		Assert.Equal(0, s.currentPlayer);
		s.Select(next[1]);
		Assert.Equal(1, s.currentPlayer);
		Assert.Empty(s.MoveNext());
	}

	[Fact]
	public void ActivateTags_MakesTaggedObjectsValid_AndInverseTagsInvalid()
	{
		// At the start "key" is not active, so the inverse-tagged "No key" is offered beside
		// "Open" and "Has key" is not. Once "Open" activates "key" for every player, only "Has
		// key" is valid among its children.
		Story s = Make("E_Tags", 1, T(P("Open", false, new[] { 1, 2 }, new ActivateTags { hashedTags = Hs("key"), mask = Mask(-1) }), "Start"),
			T(P("Has key"), "Start", "key"), T(P("No key"), "Start", "!key"));
		Assert.Equal("Open|No key", Texts(s.MoveNext()));
		Choose(s, "Open");
		Assert.Equal("Has key", Texts(s.MoveNext()));
	}

	[Fact]
	public void CounterEffects_SetCounters_AndConditionsChooseTheChildren()
	{
		// gold is set to 3 and then multiplied by 4, giving 12. So "Rich" (≥ 12) passes and "Poor"
		// (< 12) fails.
		Story s = Make("E_Counters", 1, T(P("Count", false, new[] { 1, 2 }, new ActivateCounter { hash = H("gold"), effectValue = 3 },
			new UpdateCounter { hash = H("gold"), effectValue = 4, operatorToUse = '*' }), "Start"),
			If(P("Rich"), "gold", '≥', 12), If(P("Poor"), "gold", '<', 12));
		Choose(s, "Count");
		Assert.Equal(12, s.GetCounterValue(H("gold")));
		Assert.Equal("Rich", Texts(s.MoveNext()));
	}

	[Fact]
	public void PreventPlayerSwitch_KeepsThePlayerOneTurn_AndSetMaxPunchlinesCapsTheChoices()
	{
		// "Stay" is player input but carries PreventPlayerSwitch, so player 0 keeps the turn.
		// SetMaxPunchlines with 2 cuts its three children down to "a|b". "a" has no such effect,
		// so choosing it passes the turn to player 1.
		Story s = Make("E_Turn", 2, T(P("Begin", false, new[] { 1 }), "Start"),
			P("Stay", true, new[] { 2, 3, 4 }, new PreventPlayerSwitch(), new SetMaxPunchlines { number = 2 }),
			P("a", true), P("b", true), P("c", true));
		Choose(s, "Begin");
		Choose(s, "Stay");
		Assert.Equal(0, s.currentPlayer);
		IFictionObject[] next = s.MoveNext();
		Assert.Equal("a|b", Texts(next));
		s.Select(next[0]);
		Assert.Equal(1, s.currentPlayer);
	}

	[Fact]
	public void LoadFile_SwitchesFile_AndUsedObjectsComeBackWithTheFirstFile()
	{
		// E_LoadB is written first so that loading it from E_LoadA can find its files.
		Write("E_LoadB", 1, 0, T(P("B start", false, null, new LoadFile { file = "E_LoadA" }), "Start"));
		Story s = Make("E_LoadA", 1, T(P("A start", false, new[] { 1, 2 }), "Start"),
			Set(P("Once", true, new[] { 3 }), onlyOnce: true), P("Other", true), P("Leave", false, null, new LoadFile { file = "E_LoadB" }));
		// The path is A start, then Once (used once), then Leave, whose LoadFile switches to
		// E_LoadB. The first file's state is saved as E_LoadA.bytes under the temporary folder. B
		// start then loads E_LoadA back, and that saved state means the used "Once" is no longer
		// offered, leaving only "Other".
		Choose(s, "A start");
		Choose(s, "Once");
		Choose(s, "Leave");
		Assert.True(s.justLoadedNewFile);
		Assert.NotEmpty(Directory.GetFiles(TemporaryFolder.instance.path, "E_LoadA.bytes", SearchOption.AllDirectories));
		Choose(s, "B start");
		Choose(s, "A start");
		Assert.Equal("Other", Texts(s.MoveNext()));
	}

	[Fact]
	public void Punchline_GetText_ResolvesCounterAndCodedWordTokens()
	{
		// The counter token becomes 7. The coded token shows the door word at index 1 in language
		// 0, upper-cased under the default "Coded Words To Upper" setting. The token whose type
		// hash is 1 adds nothing to the text.
		Story s = Make("E_Text", 1, T(P("Set", false, new[] { 1 }, new ActivateCounter { hash = H("gold"), effectValue = 7 },
			new UpdateCodedWord { key = "door", index = 1 }), "Start"),
			P("Gold " + Tok("counter", "gold") + ", " + Tok("coded", "door") + "<w 1 x >!"));
		// The instance is renewed before "Set" reveals the word, so no reveal left by an earlier
		// test affects the result.
		FreshWords();
		Choose(s, "Set");
		Assert.Equal("Gold 7, GATE!", Texts(s.MoveNext()));
	}

	[Fact]
	public void CodedWords_ListsTheWords_GeneratesACodedWord_AndRevealsInTheStoryLanguage()
	{
		// In this test data the only coded word is door. Its values for language 0 are door and
		// gate, which are what index 0 and index 1 reveal.
		CodedWord word = CodedWords.Get().Single();
		Assert.Equal("door", word.key);
		Assert.Equal(new[] { "door", "gate" }, word.values);
		// This story is opened in language 1 with a limit of four choices. Its MoveNext runs
		// before the instance is renewed.
		Story s = new Story(Write("E_Words", 1, 1, T(P("Reveal", false, null, new UpdateCodedWord { key = "door", index = 0 }), "Start")), 1, 4, false);
		s.MoveNext();
		FreshWords();
		// Before any reveal, the word's value is a generated word of 6 to 13 letters or hyphens,
		// not one of its language values.
		Assert.Matches("^[A-Za-z-]{6,13}$", CodedWords.instance.GetWordValue("door"));
		Choose(s, "Reveal");
		// The reveal uses the story's language 1, so index 0 gives the value in that language.
		Assert.Equal("porte", CodedWords.instance.GetWordValue("door"));
	}

	[Fact]
	public void EngineSettings_LoadsTheSettingsFile_AsASingleton()
	{
		// Destroying the object makes the next instance load the settings file again.
		Object.DestroyImmediate(EngineSettings.instance.gameObject);
		EngineSettings settings = EngineSettings.instance;
		Assert.Equal(true, settings.fields["Coded Words To Upper"]);
		Assert.Equal(false, settings.fields["Coded Words Custom Color"]);
		Assert.Equal(typeof(AlienWordsGenerator), settings.fields["Coded Words Generator Type"]);
		GameObject second = new GameObject("Second settings");
		// A second EngineSettings destroys its own GameObject, which Unity's == then reports as
		// null, and the first instance is kept.
		second.AddComponent<EngineSettings>();
		Assert.True(second == null);
		Assert.Same(settings, EngineSettings.instance);
	}

	// Describes an effect's public values, masks and arrays included.
	static string Describe(object effect)
	{
		// Reads public properties first and then public fields. Masks are shown as their number
		// followed by their text, and int arrays are joined with commas, so two effects with the
		// same description share every public value.
		Type type = effect.GetType();
		IEnumerable<object> values = type.GetProperties().Select(p => p.GetValue(effect)).Concat(type.GetFields().Select(f => f.GetValue(effect)));
		return string.Join(";", values.Select(v => v is PlayersMask ? ((PlayersMask)v).value + " " + v
			: v is int[] ? string.Join(",", (int[])v) : Convert.ToString(v)));
	}

	[Fact]
	public void Effect_Clone_IsADetachedCopy_MasksIncluded()
	{
		Effect[] effects =
		{
			new ActivateTags { hashedTags = Hs("a"), mask = Mask(2), delayed = 1 },
			new ActivateTagsRandom { hashedTags = Hs("a"), mask = Mask(2), percent = 0.5f },
			new ActivateTagsAmongst { hashedTags = Hs("a", "b"), mask = Mask(2), number = 1 },
			new DeactivateTags { hashedTags = Hs("a"), mask = Mask(2) },
			new DeactivateTagsRandom { hashedTags = Hs("a"), mask = Mask(2), percent = 0.5f },
			new DeactivateTagsAmongst { hashedTags = Hs("a", "b"), mask = Mask(2), number = 1 },
			new BanishTags { hashedTags = Hs("a"), mask = Mask(2) },
			new DeactivateCounters { hashedCounters = Hs("gold") },
			new UpdateCounter { hash = 3, effectValue = 4, operatorToUse = '-', valueIsCounter = true, delayed = 2 },
			new LoadFile { file = "f" },
		};
		// For each effect: describe it, clone it, and check that the type and description match.
		// Then the original's mask and its first tag or counter hash are changed in place. The
		// copy's description must stay the same, which shows the copy shares neither the mask
		// object nor the array.
		foreach(Effect effect in effects)
		{
			string before = Describe(effect);
			Effect copy = (Effect)effect.Clone();
			Assert.IsType(effect.GetType(), copy);
			Assert.Equal(before, Describe(copy));
			// Looks for the mask as a property, then as a field. Effects without one give null and
			// skip the change.
			PlayersMask mask = (PlayersMask)(effect.GetType().GetProperty("mask")?.GetValue(effect) ?? effect.GetType().GetField("mask")?.GetValue(effect));
			if(mask != null) mask.value = 1;
			int[] array = (int[])(effect.GetType().GetProperty("hashedTags") ?? effect.GetType().GetProperty("hashedCounters"))?.GetValue(effect);
			if(array != null) array[0] = 0;
			Assert.Equal(before, Describe(copy));
		}
	}

	[Fact]
	public void EditorDebug_RegistersStories_ReportsMoveNext_AndNamesMaskPlayers()
	{
		// Application.isEditor is static and shared with other tests, so it is restored in
		// finally.
		bool editor = Application.isEditor;
		try
		{
			Story quiet = Make("E_Debug", 1, T(P("Hi"), "Start"));
			Application.isEditor = true;
			// Only a story made while isEditor is true registers with FictionEngineDebug, so
			// "quiet", made before the switch, must be absent.
			Story s = new Story("E_Debug", 0, 4, false);
			Assert.Contains<IStory>(s, FictionEngineDebug.instance.stories);
			Assert.DoesNotContain<IStory>(quiet, FictionEngineDebug.instance.stories);
			IFictionObject[] reported = null;
			s.DebugCallback = (story, current, objects) => reported = objects;
			// In the editor the callback receives the same objects that MoveNext returns. After
			// isEditor is turned off, it is not called.
			Assert.Equal(s.MoveNext(), reported);
			Application.isEditor = false;
			reported = null;
			s.MoveNext();
			Assert.Null(reported);
		} finally
		{
			Application.isEditor = editor;
		}
		// -1 prints "All", 0 prints "None", and 5 (bits 0 and 2) lists players 1 and 3.
		Assert.Equal("All", Mask(-1).ToString());
		Assert.Equal("None", Mask(0).ToString());
		Assert.Equal("Player 1, Player 3", Mask(5).ToString());
	}

	[Fact]
	public void Masks_PassTheTurnToAPlayerWithChoices_AndHideTheOthersChoices()
	{
		// Masks: P2 is 2 (second player), P3 is 4 (third), P23 is 6 (second and third), and P1 is
		// 1 (first). "Narration" sets no mask.
		Story s = Make("E_Masks", 3, T(P("Begin", false, new[] { 1, 2, 3 }), "Start"),
			Set(P("P2", true, new[] { 4, 5 }), 2), Set(P("P3", true), 4), Set(P("P23", true), 6),
			P("Narration", false, new[] { 5 }), Set(P("P1", true), 1));
		Choose(s, "Begin");
		// Player 0 has none of Begin's choices, so the turn goes to player index 1, who sees P2
		// and P23. P3 stays hidden.
		Assert.Equal("P2|P23", Texts(s.MoveNext()));
		Assert.Equal(1, s.currentPlayer);
		Choose(s, "P2");
		// P2 is input, so the turn moves on to player index 2, who is offered the unmasked
		// narration.
		Assert.Equal(2, s.currentPlayer);
		Assert.Equal("Narration", Texts(s.MoveNext()));
		Choose(s, "Narration");
		// Narration's only child is masked for player index 0, so the turn moves to that player.
		Assert.Equal("P1", Texts(s.MoveNext()));
		Assert.Equal(0, s.currentPlayer);
		// A choice masked 0 belongs to nobody, so nothing is offered and the turn stays with
		// player 0.
		Story none = Make("E_NoMask", 2, T(P("Begin", false, new[] { 1 }), "Start"), Set(P("Nobody", true), 0));
		Choose(none, "Begin");
		Assert.Empty(none.MoveNext());
		Assert.Equal(0, none.currentPlayer);
	}

	[Fact]
	public void Choices_FollowPriority_CappedByMaxPunchlines_OnlyOnceUsedOnce_AndShuffleKeepsTheChoices()
	{
		// Low, High and Mid have priorities 1, 3 and 2, and each leads back to Hub (object 0).
		// High can be used only once.
		Write("E_Order", 1, 0, T(P("Hub", false, new[] { 1, 2, 3 }), "Start"), Set(P("Low", true, new[] { 0 }), priority: 1),
			Set(P("High", true, new[] { 0 }), priority: 3, onlyOnce: true), Set(P("Mid", true, new[] { 0 }), priority: 2));
		Story s = new Story("E_Order", 0, 2, false);
		Choose(s, "Hub");
		// With a limit of two, the highest priorities come first: High, then Mid. After High is
		// used, Mid and Low are offered.
		Assert.Equal("High|Mid", Texts(s.MoveNext()));
		Choose(s, "High");
		Choose(s, "Hub");
		Assert.Equal("Mid|Low", Texts(s.MoveNext()));
		Story shuffled = new Story("E_Order", 0, 2, true);
		Choose(shuffled, "Hub");
		HashSet<string> orders = new HashSet<string>();
		for(int i = 0; i < 20; i++)
		{
			// Advances Unity's global random state before each MoveNext, so every draw starts from
			// a different state. MoveNext must leave UnityEngine.Random.state exactly as it found
			// it.
			UnityEngine.Random.Range(0, 10);
			UnityEngine.Random.State state = UnityEngine.Random.state;
			orders.Add(Texts(shuffled.MoveNext()));
			Assert.Equal(state, UnityEngine.Random.state);
		}
		// Twenty shuffled draws give both orders of the same two choices and never a third set.
		Assert.Equal(new[] { "High|Mid", "Mid|High" }, orders.OrderBy(order => order));
	}

	[Fact]
	public void Counters_ClampLoopAndOperators()
	{
		// Reads a counter's value, or int.MinValue when GetCounterValue reports the counter
		// absent.
		Counters c = new Counters();
		Func<string, int> v = name => { int value; return c.GetCounterValue(H(name), out value) ? value : int.MinValue; };
		// Mode 'c' clamps to 0..10: 5 + 20 = 25 gives 10, then 10 - 30 = -20 gives 0.
		c.AddCounter(H("clamp"), 5, false, 'c', 0, 10);
		c.UpdateCounter(H("clamp"), 20, false, '+');
		Assert.Equal(10, v("clamp"));
		c.UpdateCounter(H("clamp"), 30, false, '-');
		Assert.Equal(0, v("clamp"));
		// Mode 'l' wraps within 0..9: 8 + 3 = 11 wraps to 1, then 1 - 3 = -2 wraps to 8.
		c.AddCounter(H("loop"), 8, false, 'l', 0, 9);
		c.UpdateCounter(H("loop"), 3, false, '+');
		Assert.Equal(1, v("loop"));
		c.UpdateCounter(H("loop"), 3, false, '-');
		Assert.Equal(8, v("loop"));
		// n takes loop's value, 8, because the value is given as a counter. Adding n again with
		// 100 leaves it at 8.
		c.AddCounter(H("n"), H("loop"), true);
		c.AddCounter(H("n"), 100, false);
		Assert.Equal(8, v("n"));
		// 8 × 3 = 24, and 24 ÷ 5 truncates to 4. '=' with loop as the value sets n to 8, and
		// subtracting 2 gives 6.
		c.UpdateCounter(H("n"), 3, false, '*');
		c.UpdateCounter(H("n"), 5, false, '÷');
		Assert.Equal(4, v("n"));
		c.UpdateCounter(H("n"), H("loop"), true, '=');
		c.UpdateCounter(H("n"), 2, false, '-');
		Assert.Equal(6, v("n"));
		c.RemoveCounter(H("n"));
		Assert.Equal(int.MinValue, v("n"));
	}

	[Fact]
	public void CounterConditions_CompareEachWay_AndAnAbsentCounterFails()
	{
		// With n = 5, only =5, >4, <6, ≥5 and ≤5 hold. "m" is never set, so even ≥ -100 fails for
		// it.
		IFictionObject[] objects = "=5 =4 >4 >5 <6 <5 ≥5 ≥6 ≤5 ≤4".Split(' ')
			.Select(t => If(T(P(t), "Start"), "n", t[0], int.Parse(t.Substring(1)))).Concat(new[] { If(T(P("m"), "Start"), "m", '≥', -100) }).ToArray<IFictionObject>();
		Story s = Make("E_Conditions", 1, objects);
		Play(s, new ActivateCounter { hash = H("n"), effectValue = 5 });
		Assert.Equal("=5|>4|<6|≥5|≤5", Texts(s.MoveNext()));
		// Once n is deactivated it is absent, so every condition fails and nothing is offered.
		Play(s, new DeactivateCounters { hashedCounters = Hs("n") });
		Assert.Empty(s.MoveNext());
	}

	[Fact]
	public void UpdateCounter_OnAnAbsentCounterByAnotherCounter_TakesThatCounterValue()
	{
		// silver does not exist yet. Adding gold as a counter value creates it with gold's 5.
		Story s = Make("E_Absent", 1, T(P("Pay", false, null, new ActivateCounter { hash = H("gold"), effectValue = 5 },
			new UpdateCounter { hash = H("silver"), effectValue = H("gold"), valueIsCounter = true, operatorToUse = '+' }), "Start"));
		Choose(s, "Pay");
		Assert.Equal(5, s.GetCounterValue(H("silver")));
	}

	[Fact]
	public void DelayedEffect_WaitsThatManyPlayerInputs()
	{
		// The delay counts player inputs only. "One" is the first. "Note" is narration and does
		// not count. "Two" is the second and applies the tag.
		Story s = Make("E_Delay", 1, T(P("Say", false, new[] { 1 }, new ActivateTags { hashedTags = Hs("late"), mask = Mask(-1), delayed = 2 }), "Start"),
			P("One", true, new[] { 2 }), P("Note", false, new[] { 3 }), P("Two", true));
		Choose(s, "Say");
		Choose(s, "One");
		Choose(s, "Note");
		Assert.Equal(0, Has(s, 0, "late"));
		Choose(s, "Two");
		Assert.Equal(1, Has(s, 0, "late"));
	}

	[Fact]
	public void TagEffects_ChangeTheTagsOfThePlayersInTheirMask_AndBanishedTagsStayOut()
	{
		Story s = Make("E_TagEffects", 2, T(P("x"), "Start"));
		// Mask 2 gives player index 1 a and b. Percent 1 always gives r to player 0, and percent 0
		// never gives s. Amongst picks 2 of d, e and f for player 0.
		Play(s, new ActivateTags { hashedTags = Hs("a", "b"), mask = Mask(2) }, new ActivateTagsRandom { hashedTags = Hs("r"), percent = 1, mask = Mask(1) },
			new ActivateTagsRandom { hashedTags = Hs("s"), percent = 0, mask = Mask(-1) }, new ActivateTagsAmongst { hashedTags = Hs("d", "e", "f"), number = 2, mask = Mask(1) });
		Assert.Equal(new[] { 0, 2, 1, 0, 2 }, new[] { Has(s, 0, "a", "b"), Has(s, 1, "a", "b"), Has(s, 0, "r"), Has(s, 0, "s"), Has(s, 0, "d", "e", "f") });
		Assert.Equal(0, Has(s, 1, "r", "s", "d", "e", "f"));
		// a is removed for everyone. Percent 0 keeps b. Percent 1 with mask 2 targets player index
		// 1, who has no r, so player 0 keeps r. Asking for 5 among three tags removes all three.
		Play(s, new DeactivateTags { hashedTags = Hs("a"), mask = Mask(-1) }, new DeactivateTagsRandom { hashedTags = Hs("b"), percent = 0, mask = Mask(-1) },
			new DeactivateTagsRandom { hashedTags = Hs("r"), percent = 1, mask = Mask(2) }, new DeactivateTagsAmongst { hashedTags = Hs("d", "e", "f"), number = 5, mask = Mask(1) });
		Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { Has(s, 1, "a"), Has(s, 1, "b"), Has(s, 0, "r"), Has(s, 0, "d", "e", "f") });
		// After d, e and f are activated again, removing 2 of them leaves exactly 1.
		Play(s, new ActivateTags { hashedTags = Hs("d", "e", "f"), mask = Mask(1) }, new DeactivateTagsAmongst { hashedTags = Hs("d", "e", "f"), number = 2, mask = Mask(1) });
		Assert.Equal(1, Has(s, 0, "d", "e", "f"));
		// Banishing b and g for player index 1 also removes the b that player had, and the
		// following activation then reaches only player 0.
		Play(s, new BanishTags { hashedTags = Hs("b", "g"), mask = Mask(2) }, new ActivateTags { hashedTags = Hs("b", "g"), mask = Mask(-1) });
		Assert.Equal(new[] { 2, 0 }, new[] { Has(s, 0, "b", "g"), Has(s, 1, "b", "g") });
	}

	[Fact]
	public void MissingStoryFile_Throws()
	{
		// The message names the path relative to Resources. The infos file is checked first, so a
		// story with no files fails there.
		Exception e = Assert.Throws<Exception>(() => new Story("E_None", 0, 4));
		Assert.Equal("File is missing : Fiction Engine/Files/E_None/E_None_infos.bytes", e.Message);
		Write("E_NoLang", 1, 0, T(P("x"), "Start"));
		// E_NoLang has only a language 0 file, so opening language 1 fails as well.
		e = Assert.Throws<Exception>(() => new Story("E_NoLang", 1, 4));
		Assert.StartsWith("File is missing", e.Message);
	}

	[Fact]
	public void UpdateCodedWord_ClampsTheIndex_AndCodedWordResolverAppliesUpperCaseAndColour()
	{
		Story s = new Story(Write("E_Clamp", 1, 1, T(P("x"), "Start")), 1, 4, false);
		s.MoveNext();
		FreshWords();
		// Index 9 is past the last value and gives the last one for language 1. Index -1 gives the
		// first. An unknown key gives an empty string.
		Play(s, new UpdateCodedWord { key = "door", index = 9 });
		Assert.Equal("portail", CodedWords.instance.GetWordValue("door"));
		Play(s, new UpdateCodedWord { key = "door", index = -1 });
		Assert.Equal("porte", CodedWords.instance.GetWordValue("door"));
		Assert.Equal("", CodedWords.instance.GetWordValue("window"));
		// The settings fields are shared by every test, so a copy is kept and written back in
		// finally.
		Dictionary<string, object> fields = EngineSettings.instance.fields, saved = new Dictionary<string, object>(fields);
		string[] token = ("<w " + H("coded") + " door >").Split(' ');
		try
		{
			fields["Coded Words To Upper"] = false;
			fields["Coded Words Custom Color"] = true;
			fields["Coded Words Color"] = new SerializableColor(new Color(1f, 0.2f, 0f));
			// Colour (1, 0.2, 0) becomes #FF3300, since 0.2 × 255 = 51 = 0x33. The word is wrapped
			// in a colour tag and its case is left as it is.
			Assert.Equal("<color=#FF3300>porte</color>", new CodedWordResolver().Resolve(token));
			fields["Coded Words To Upper"] = true;
			fields["Coded Words Custom Color"] = false;
			Assert.Equal("PORTE", new CodedWordResolver().Resolve(token));
		} finally
		{
			foreach(KeyValuePair<string, object> field in saved) fields[field.Key] = field.Value;
		}
	}

	[Fact]
	public void Example_PlaysTheDemoFromTypedChoices()
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter written = new StringWriter();
		FreshWords();
		try
		{
			// The demo reads these four lines. The test expects three prompts inside Player 1's
			// section and four in total, so the entries 9 and x do not move the game on.
			Console.SetIn(new StringReader("9\nx\n1\n1\n"));
			Console.SetOut(written);
			// Runs the Example assembly's entry point with the console redirected. The original
			// reader and writer are put back in finally.
			Assembly.Load("Example").EntryPoint.Invoke(null, null);
		} finally
		{
			Console.SetIn(input);
			Console.SetOut(output);
		}
		string o = written.ToString();
		Assert.StartsWith("Two travellers stand before a sealed temple.", o);
		int p1 = o.IndexOf("Player 1:"), p2 = o.IndexOf("Player 2:");
		Assert.True(0 < p1 && p1 < p2);
		Assert.Equal(3, Regex.Matches(o.Substring(p1, p2 - p1), "> ").Count);
		Assert.Equal(4, Regex.Matches(o, "> ").Count);
		// The coin count is expected to be 3 or 5, the whispered word an upper-case generated word
		// rather than DOOR, and the output to end with one of the two endings.
		Assert.Matches("holds [35] coins", o);
		string word = Regex.Match(o, @"whispers (\S+)\.").Groups[1].Value;
		Assert.Matches("^[A-Z-]{6,13}$", word);
		Assert.NotEqual("DOOR", word);
		Assert.Matches(@"(swings open, and the travellers step inside\.|The travellers leave the temple behind\.)\s*$", o);
	}
}
