// Writes the binary data files: the engine's settings and the Demo story. From the repository root,
// after the build: csharp -r:bin/Debug/net48/UnityEngine.dll -r:bin/Debug/net48/Assembly-CSharp.dll Example/MakeData.csx
using System.IO;
using System.Reflection;
using FictionEngine.Engine;
using FictionEngine.Engine.Effects;
using FictionEngine.Engine.Generators;
using Helper.Serialization;
using Helper.Utilities;
using UnityEngine;

EngineSettingsContainer settings = new EngineSettingsContainer();
settings.fields.Add("Coded Words Color", new SerializableColor(new Color(0.2f, 0.6f, 1f)));
settings.fields.Add("Coded Words To Upper", true);
settings.fields.Add("Coded Words Custom Color", false);
settings.fields.Add("Coded Words Generator Type", typeof(AlienWordsGenerator));
DataManager.SaveBinaryData("002_Engine/Resources/Fiction Engine/Settings.bytes", settings);

// Tokens of dynamic text: "<w HASH key >", split on spaces by FictionRegex.
string counter = "<w " + Animator.StringToHash("counter") + " ";
string coded = "<w " + Animator.StringToHash("coded") + " ";

// Punchline's text fields are private: set as the authoring tool sets them.
Func<string, bool, int[], Effect[], Punchline> line = (text, input, children, effects) =>
{
	Punchline punchline = new Punchline();
	punchline.isPlayerInput = input;
	punchline.children = children;
	punchline.effects = effects;
	typeof(Punchline).GetField("m_text", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(punchline, text);
	typeof(Punchline).GetField("m_hasDynamicText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(punchline, text.Contains("<w "));
	return punchline;
};

Punchline start = line("Two travellers stand before a sealed temple.", false, new[] { 1, 2 },
	new Effect[] { new ActivateCounter { hash = Animator.StringToHash("gold"), effectValue = 3 } });
start.hashedTags = new[] { new Tag { hash = Animator.StringToHash("Start") } };
Punchline repeat = line("Repeat the whispered word.", true, new[] { 7 }, new Effect[] { new UpdateCodedWord { key = "door", index = 0 } });
repeat.hashedTags = new[] { new Tag { hash = Animator.StringToHash("knocked") } };
Punchline pay = line("Slide five coins under the door.", true, new[] { 7 }, new Effect[] { new UpdateCodedWord { key = "door", index = 1 } });
pay.counters = new[] { new Counter { hash = Animator.StringToHash("gold"), symbol = '≥', value = 5 } };

IFictionObject[] objects = new IFictionObject[]
{
	start,
	line("Knock on the door.", true, new[] { 3 }, new Effect[] { new ActivateTags { hashedTags = new[] { Animator.StringToHash("knocked") }, mask = new PlayersMask() } }),
	line("Search the steps for coins.", true, new[] { 3 }, new Effect[] { new UpdateCounter { hash = Animator.StringToHash("gold"), effectValue = 2, operatorToUse = '+' } }),
	line("The party holds " + counter + "gold > coins. A voice behind the door whispers " + coded + "door >.", false, new[] { 4, 5, 6 }, null),
	repeat,
	pay,
	line("Walk away.", true, new[] { 8 }, null),
	line("The " + coded + "door > swings open, and the travellers step inside.", false, new int[0], null),
	line("The travellers leave the temple behind.", false, new int[0], null),
};

string folder = "Example/Resources/Fiction Engine/Files/Demo/";
Directory.CreateDirectory(folder);
DataManager.SaveBinaryData(folder + "Demo_infos.bytes", new Infos { players = 2 });
DataManager.SaveBinaryData(folder + "Demo_0.bytes", new ObjectsContainer(objects));
