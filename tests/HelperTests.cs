/*
 * Tests the helper's UI controls and animations by building scene objects, advancing time and
 * checking positions, alphas, scales and events. Obj creates each object inactive, so components
 * and private fields (set through Scene.Set) are in place before SetActive(true) wakes them.
 * Scene.Frames(count, delta) then steps time, and most checks follow the arithmetic of that
 * elapsed time. xUnit creates a fresh instance for each test and calls Dispose afterwards, which
 * destroys every object made and the temporary data folder. Some state is static and outlives a
 * test, such as MultilangText's current language and Application.persistentDataPath, so tests set
 * it or restore it themselves.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Helper.Animation;
using Helper.UI;
using Helper.Utilities;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 11 to 20: the helper's UI controls and animations, run as Unity runs them.
/// </summary>
public class HelperTests : System.IDisposable
{
	/// <summary>
	/// An empty concrete ListItem, so the list tests have an item component to add.
	/// </summary>
	class Entry : ListItem { }

	/// <summary>
	/// Every object Obj makes is recorded here, so that Dispose can destroy it after the test.
	/// </summary>
	readonly List<GameObject> m_made = new List<GameObject>();
	string m_dir;

	/// <summary>
	/// m_dir is set only by Data(). Tests that never call it leave no folder to delete and leave
	/// persistentDataPath untouched.
	/// </summary>
	public void Dispose()
	{
		foreach (GameObject go in m_made) Object.Destroy(go);
		if (m_dir == null) return;
		Directory.Delete(m_dir, true);
		Application.persistentDataPath = null;
	}

	// A scene object of that size; inactive ones wake on SetActive(true).
	GameObject Obj(string name, GameObject parent = null, float w = 0, float h = 0, bool active = true)
	{
		GameObject go = Scene.Inactive(name, parent == null ? null : parent.transform);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		m_made.Add(go);
		if (active) go.SetActive(true);
		return go;
	}

	static Vector2 Pos(Component c) { return ((RectTransform)c.transform).anchoredPosition; }
	static float[] Ys(params Component[] items) { return items.Select(c => Pos(c).y).ToArray(); }
	/// <summary>
	/// Compares to three decimal places, which allows for float error in timed values.
	/// </summary>
	static void Near(float expected, float actual) { Assert.Equal(expected, actual, 3); }
	static void Click(Component c) { c.GetComponent<Button>().onClick.Invoke(); }
	static bool Clickable(Component c) { return c.GetComponent<Button>().interactable; }
	static float Alpha(Component c) { return c.GetComponent<CanvasGroup>().alpha; }

	Entry NewEntry(string name, float h, GameObject parent = null) { return Obj(name, parent, 0, h).AddComponent<Entry>(); }

	/// <summary>
	/// A MoveToUI going from x = 0 to (x, 0) over the given seconds, with an optional curve. It is
	/// configured through the Hashtable keys Target, Duration and Curve.
	/// </summary>
	MoveToUI Mover(float x, float duration = 1, AnimationCurve curve = null)
	{
		MoveToUI m = Obj("Mover").AddComponent<MoveToUI>();
		Hashtable p = new Hashtable { { "Target", new Vector2(x, 0) }, { "Duration", duration } };
		if (curve != null) p["Curve"] = curve;
		m.Initialize(p);
		return m;
	}

	// A group fading from alpha 0 to 1, as a show animation.
	CanvasFade FadeIn(GameObject go, float duration = 1)
	{
		// Adding CanvasFade gives the object its CanvasGroup. Alpha is set to 0 before Initialize,
		// so the fade goes from 0 towards the target 1.
		CanvasFade fade = go.AddComponent<CanvasFade>();
		go.GetComponent<CanvasGroup>().alpha = 0;
		fade.Initialize(new Hashtable { { "Target", 1f }, { "Duration", duration } });
		return fade;
	}

	// Job 11: each animation plays forward over its duration, then rewinds to where it started.
	[Theory]
	[InlineData("CanvasFade", 1, .5f, 0)]
	[InlineData("Fade", 1, .5f, 0)]
	[InlineData("VolumeFade", 1, .5f, 0)]
	[InlineData("Scale", 1, 2, 3)]
	[InlineData("MoveToUI", 0, 50, 100)]
	[InlineData("CircleMotionUI", 10, -10, 10)]
	[InlineData("EnterFromRightUI", 900, 450, 0)]
	[InlineData("ExitToRightUI", 0, 450, 900)]
	public void Animation_PlaysAndRewindsOverItsDuration(string kind, float start, float mid, float end)
	{
		// A 200×100 object under an 800×600 screen. With a duration of 2 s and frames of 0.5 s,
		// two frames reach the midpoint, two more reach the end, and four frames of rewind return
		// to the start.
		GameObject go = Obj(kind, Obj("Screen", null, 800, 600), 200, 100, false);
		RectTransform rt = (RectTransform)go.transform;
		AnimationBase anim = (AnimationBase)go.AddComponent(typeof(AnimationBase).Assembly.GetType("Helper.Animation." + kind));
		Hashtable p = new Hashtable { { "Duration", 2f } };
		// The reading defaults to the x position, which MoveToUI, CircleMotionUI and the two
		// screen-edge movers all change.
		System.Func<float> read = () => rt.anchoredPosition.x;
		switch (kind)
		{
			case "CanvasFade": p["Target"] = 0f; read = () => Alpha(go.transform); break;
			case "Fade": p["Target"] = 0f; read = () => go.GetComponent<Image>().color.a; break;
			// VolumeFade takes no Target key here, so its private target is set directly. The
			// AudioSource volume goes from 1 to 0.
			case "VolumeFade": Scene.Set(anim, "m_target", 0f); read = () => go.GetComponent<AudioSource>().volume; break;
			case "Scale": p["Target"] = new Vector3(3, 3, 3); read = () => go.transform.localScale.x; break;
			case "MoveToUI": p["Target"] = new Vector2(100, 0); break;
			// A circle of radius 10 that starts at x = 10 is at -10 after half the duration and
			// back at 10 at the end.
			case "CircleMotionUI": Scene.Set(anim, "m_radius", 10f); rt.anchoredPosition = new Vector2(10, 0); break;
		}
		anim.Initialize(p);
		go.SetActive(true);
		int ends = 0;
		anim.Play(() => ends++);
		Near(start, read());
		Scene.Frames(2, .5f);
		Near(mid, read());
		Scene.Frames(2, .5f);
		Near(end, read());
		anim.Rewind(() => ends++);
		Scene.Frames(4, .5f);
		Near(start, read());
		// The play callback and the rewind callback each run once.
		Assert.Equal(2, ends);
	}

	[Fact]
	public void Animation_CallbackRunsOnceAndOnlyAtTheEnd()
	{
		// Duration 1 s and frames of 0.25 s: after three frames nothing has ended and the
		// component is still enabled. The fourth frame ends the move, runs the callback once and
		// disables the component.
		MoveToUI m = Mover(100);
		int played = 0, rewound = 0;
		m.Play(() => played++);
		Assert.Equal(0, played);
		Scene.Frames(3, .25f);
		Assert.Equal(0, played);
		Assert.True(m.enabled);
		Scene.Frames(1, .25f);
		Assert.Equal(1, played);
		Assert.False(m.enabled);
		// The extra frames do nothing once the move has ended. Eight frames are more than the
		// rewind needs, and its callback still runs only once, with x back at 0.
		Scene.Frames(4, .25f);
		m.Rewind(() => rewound++);
		Assert.Equal(0, rewound);
		Scene.Frames(8, .25f);
		Assert.Equal(new[] { 1, 1 }, new[] { played, rewound });
		Near(0, Pos(m).x);
	}

	[Fact]
	public void Animation_ProgressIsNotClamped_MoverOvershootsAndScaleStaysAtTarget()
	{
		// The curve rises to 1.5 at the midpoint and settles at 1.
		AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(.5f, 1.5f, 0, 0), new Keyframe(1, 1, 0, 0));
		MoveToUI m = Mover(100, 1, curve);
		Scale s = Obj("Scaled").AddComponent<Scale>();
		s.Initialize(new Hashtable { { "Target", new Vector3(3, 3, 3) }, { "Curve", curve } });
		m.Play();
		s.Play();
		Scene.Frames(2, .25f);
		// At 0.5 s the mover reaches 100 × 1.5 = 150, past its target. The Scale, going from 1 to
		// 3 with the same curve, is expected to show 3 and not go beyond it.
		Near(150, Pos(m).x);
		Near(3, s.transform.localScale.x);
		Scene.Frames(2, .25f);
		// At 1 s the curve is back to 1, so the mover sits on its target of 100.
		Near(100, Pos(m).x);
	}

	[Fact]
	public void Animation_ResetProgressShowsTheStart_ResetAllRereadsTheOriginWithoutMoving()
	{
		MoveToUI m = Mover(100);
		((RectTransform)m.transform).anchoredPosition = new Vector2(20, 0);
		m.ResetProgress();
		Near(20, Pos(m).x);
		m.Play();
		Scene.Frames(2, .25f);
		// At half progress the move is 20 + (100 - 20) × 0.5 = 60. ResetProgress returns it to 20
		// and disables the component, so further frames leave it still.
		Near(60, Pos(m).x);
		m.ResetProgress();
		Near(20, Pos(m).x);
		Assert.False(m.enabled);
		Scene.Frames(2, .25f);
		Near(20, Pos(m).x);
		m.Play();
		Scene.Frames(4, .25f);
		// After the move ends at 100, ResetAll takes that position as the new origin without
		// moving anything.
		m.ResetAll();
		Near(100, Pos(m).x);
		// This Initialize has no Duration key, and the move still reaches halfway at 0.5 s: 100 +
		// (200 - 100) × 0.5 = 150.
		m.Initialize(new Hashtable { { "Target", new Vector2(200, 0) } });
		m.Play();
		Scene.Frames(2, .25f);
		Near(150, Pos(m).x);
	}

	[Fact]
	public void Animation_CreateReusesTheComponentAndCanDestroyItAtTheEnd()
	{
		GameObject go = Obj("Target");
		MoveToUI existing = go.AddComponent<MoveToUI>();
		Hashtable p = new Hashtable { { "Target", new Vector2(40, 0) }, { "Duration", .5f } };
		// Create returns the MoveToUI already on the object and starts it without a Play call, so
		// x reaches 40 after 0.5 s.
		Assert.Same(existing, AnimationBase.Create<MoveToUI>(go, p, false));
		Scene.Frames(2, .25f);
		Near(40, Pos(go.transform).x);
		p["Target"] = new Vector2(80, 0);
		// The second Create restarts from the current 40 towards 80, so a quarter second (half of
		// 0.5 s) gives 60. It still uses the single existing component.
		AnimationBase.Create<MoveToUI>(go, p, false);
		Scene.Frames(1, .25f);
		Near(60, Pos(go.transform).x);
		Assert.Single(go.GetComponentsInChildren<MoveToUI>());
		// With true as the last argument, the Scale component is destroyed once it ends. The
		// object and the earlier MoveToUI remain.
		Scale temporary = AnimationBase.Create<Scale>(go, new Hashtable { { "Target", new Vector3(2, 2, 2) }, { "Duration", .5f } }, true);
		Scene.Frames(2, .25f);
		Near(2, go.transform.localScale.x);
		Assert.True(temporary == null);
		Assert.True(existing != null);
	}

	[Fact]
	public void Animation_TransitionEndsOnceWhenToEndsWhileFromStillRewinds()
	{
		// "from" goes from 0 to 100 over 2 s and is played to the end. "to" goes from 0 to 50 over
		// 1 s.
		MoveToUI from = Mover(100, 2), to = Mover(50, 1);
		from.Play();
		Scene.Frames(8, .25f);
		int ended = 0;
		// The transition plays "to" while "from" rewinds, and the callback waits for "to" to end.
		AnimationBase.Transition(from, to, () => ended++);
		Assert.Equal(0, ended);
		Scene.Frames(4, .25f);
		// At 1 s "to" has ended at 50, so the callback runs. "from" is halfway through its 2 s
		// rewind, also at 50. It reaches 0 a second later without a second callback.
		Assert.Equal(1, ended);
		Near(50, Pos(to).x);
		Near(50, Pos(from).x);
		Scene.Frames(4, .25f);
		Assert.Equal(1, ended);
		Near(0, Pos(from).x);
	}

	// Mended fault 4: Clockwise from Right goes right, bottom, left (y points up).
	[Fact]
	public void CircleMotion_TurnsTheWayItsDirectionSays()
	{
		// Each case gives the start, the direction and the expected (x, y) after each quarter
		// second. With radius 10, a quarter second is a quarter turn. Because y points up,
		// clockwise from the right passes through (0, -10), then (-10, 0), then (0, 10).
		object[][] cases =
		{
			new object[] { CircleMotionUI.StartAt.Right, CircleMotionUI.Direction.Clockwise, new[] { 0f, -10, -10, 0, 0, 10 } },
			new object[] { CircleMotionUI.StartAt.Up, CircleMotionUI.Direction.Clockwise, new[] { 10f, 0 } },
			new object[] { CircleMotionUI.StartAt.Bottom, CircleMotionUI.Direction.Anti_Clockwise, new[] { 10f, 0 } },
		};
		foreach (object[] c in cases)
		{
			// Radius, start and direction are private fields, so they are set before the object is
			// activated.
			CircleMotionUI circle = Obj("Orbit", null, 0, 0, false).AddComponent<CircleMotionUI>();
			Scene.Set(circle, "m_radius", 10f);
			Scene.Set(circle, "m_startAt", c[0]);
			Scene.Set(circle, "m_direction", c[1]);
			circle.gameObject.SetActive(true);
			circle.Play();
			float[] expected = (float[])c[2];
			for (int i = 0; i < expected.Length; i += 2)
			{
				Scene.Frames(1, .25f);
				Near(expected[i], Pos(circle).x);
				Near(expected[i + 1], Pos(circle).y);
			}
		}
	}

	// Job 12: an added item plays its show animation; the module follows the selection.
	[Fact]
	public void List_ShowsItsItemsAndTheModuleFollowsTheSelection()
	{
		// The list is 300 wide. The selection event is created here and the module subscribed to
		// it, and the module starts out inactive.
		List list = Obj("List", null, 300, 0).AddComponent<List>();
		ActivationListModule module = Obj("Details").AddComponent<ActivationListModule>();
		list.onSelection = new List.ItemSelectionEvent();
		list.onSelection.AddListener(module.OnSelection);
		Assert.False(module.gameObject.activeSelf);
		Entry item = NewEntry("A", 30);
		item.animation = FadeIn(item.gameObject);
		list.Add(item);
		Scene.Frames(2, .5f);
		// The added item plays its show animation, a fade from 0 to 1, which reaches 1 after a
		// second.
		Near(1, Alpha(item));
		Click(item);
		Assert.Same(item, list.value);
		Assert.True(module.gameObject.activeSelf);
		// Removing the selected item clears the value and deactivates the module. The item stays
		// active while its fade rewinds and is deactivated once the rewind ends, with alpha back
		// at 0.
		list.RemoveCurrent();
		Assert.Null(list.value);
		Assert.False(module.gameObject.activeSelf);
		Scene.Frames(1, .5f);
		Assert.True(item.gameObject.activeSelf);
		Scene.Frames(1, .5f);
		Assert.False(item.gameObject.activeSelf);
		Near(0, Alpha(item));
	}

	[Fact]
	public void List_StacksItemsTopDownAndTracksTheSelection()
	{
		List list = Obj("List", null, 300, 0).AddComponent<List>();
		List<IListItem> heard = new List<IListItem>();
		list.onSelection = new List.ItemSelectionEvent();
		list.onSelection.AddListener(heard.Add);
		Entry a = NewEntry("A", 30), b = NewEntry("B", 40), c = NewEntry("C", 50), d = NewEntry("D", 20);
		list.Add(a);
		list.Add(b);
		list.Add(c);
		// Items stack from y = 0 downwards, each placed below the total height of those above it:
		// 0, -30, -70. The list's height becomes the total, 30 + 40 + 50 = 120.
		Assert.Equal(new[] { 0f, -30, -70 }, Ys(a, b, c));
		Assert.Equal(120, list.GetComponent<RectTransform>().rect.height);
		// Inserting the 20-high item at index 1 shifts the items after it down by 20, and the
		// item's width is stretched to the list's 300.
		list.Insert(d, 1);
		Scene.Frames(3);
		Assert.Equal(new IListItem[] { a, d, b, c }, list.items);
		Assert.Equal(new[] { 0f, -30, -50, -90 }, Ys(a, d, b, c));
		Assert.Equal(300, d.rectTransform.rect.width);
		Click(b);
		Assert.Same(b, list.value);
		Assert.Same(b, heard.Last());
		// The selected item's button becomes non-interactable. Selecting another item enables it
		// again.
		Assert.False(Clickable(b));
		Click(c);
		Assert.Equal(new[] { true, true, true, false }, new[] { a, d, b, c }.Select(Clickable));
		// Removing an unselected item keeps the selection, deactivates the removed item after the
		// wait, and restacks the rest.
		list.Remove(d);
		Scene.Frames(3);
		Assert.False(d.gameObject.activeSelf);
		Assert.Same(c, list.value);
		Assert.Equal(new[] { 0f, -30, -70 }, Ys(a, b, c));
		// Removing the current item reports null to the listeners and shrinks the list to 30 + 40
		// = 70.
		list.RemoveCurrent();
		Assert.Null(list.value);
		Assert.Null(heard.Last());
		Assert.Equal(new IListItem[] { a, b }, list.items);
		Assert.Equal(70, list.GetComponent<RectTransform>().rect.height);
		Click(a);
		// Clear empties the list, reports null, deactivates every item and makes the selected
		// item's button clickable again.
		list.Clear();
		Assert.Empty(list.items);
		Assert.Null(heard.Last());
		Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
		Assert.True(Clickable(a));
	}

	// Mended fault 3: items already under the list when it wakes are subscribed to its selection.
	[Fact]
	public void List_SelectsItemsThatWereUnderItAtAwake()
	{
		GameObject root = Obj("List", null, 300, 0, false);
		// The items are placed under the list's object before the List component is added and
		// before it wakes.
		Entry a = NewEntry("A", 30, root), b = NewEntry("B", 30, root);
		List list = root.AddComponent<List>();
		root.SetActive(true);
		Click(b);
		Assert.Same(b, list.value);
		Click(a);
		Assert.Same(a, list.value);
		Assert.True(Clickable(b));
	}

	MultipleChoice Choice()
	{
		// The three option buttons exist before MultipleChoice is added and woken. Its value is
		// the index of the clicked option, and that option's button becomes non-interactable.
		GameObject go = Obj("Choice", null, 0, 0, false);
		for (int i = 0; i < 3; i++) Obj("Option" + i, go).AddComponent<Button>();
		MultipleChoice choice = go.AddComponent<MultipleChoice>();
		go.SetActive(true);
		return choice;
	}

	static Button Option(MultipleChoice choice, int i) { return choice.transform.FindChild("Option" + i).GetComponent<Button>(); }

	/// <summary>
	/// TextField sits on an object with an InputField, and its value follows the field's text.
	/// </summary>
	TextField Field()
	{
		GameObject go = Obj("Field");
		go.AddComponent<InputField>();
		return go.AddComponent<TextField>();
	}

	/// <summary>
	/// The condition holds when the item's value equals the given string. With not set, it holds
	/// when the value differs.
	/// </summary>
	static ConditionalItem.Condition When(Item item, string value, bool not = false)
	{
		return new ConditionalItem.Condition { item = item, value = value, not = not };
	}

	/// <summary>
	/// A 100-wide row of height h. startActive decides whether it is shown at first, and any
	/// conditions go into its private list.
	/// </summary>
	Reorderable Row(GameObject form, float h, bool show, params ConditionalItem.Condition[] conditions)
	{
		Reorderable row = Obj("Row", form, 100, h).AddComponent<Reorderable>();
		row.startActive = show;
		if (conditions.Length > 0) Scene.Set(row.gameObject.AddComponent<ConditionalItem>(), "m_conditions", conditions);
		return row;
	}

	// Job 13: a choice shows a conditional row and the shown rows stack top-down.
	[Fact]
	public void Reorderables_ShowRowsByConditionStackedTopDown()
	{
		MultipleChoice choice = Choice();
		GameObject form = Obj("Form", null, 100, 300, false);
		// a (20 high) and c (30 high) are shown at once. b (50 high) appears only while the
		// choice's value is "1".
		Reorderable a = Row(form, 20, true), b = Row(form, 50, false, When(choice, "1")), c = Row(form, 30, true);
		form.AddComponent<ReorderablesManager>();
		form.SetActive(true);
		Scene.Frames(3);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(new[] { 0f, -20 }, Ys(a, c));
		Click(Option(choice, 1));
		Scene.Frames(3);
		Assert.True(b.active && b.gameObject.activeSelf);
		// Once b is shown it takes the slot under a, and c moves down by b's 50 to -70.
		Assert.Equal(new[] { 0f, -20, -70 }, Ys(a, b, c));
		Click(Option(choice, 0));
		Scene.Frames(3);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(new[] { 0f, -20 }, Ys(a, c));
	}

	[Fact]
	public void Reorderables_AllConditionsHold_NullNeverDoes_HidingClosesTheGapAtOnce()
	{
		MultipleChoice choice = Choice();
		TextField field = Field();
		GameObject form = Obj("Form", null, 100, 300, false);
		// b needs both conditions: the choice equal to "1" and the field not equal to "secret".
		Reorderable a = Row(form, 20, true), b = Row(form, 50, false, When(choice, "1"), When(field, "secret", true)), c = Row(form, 30, true);
		b.animation = FadeIn(b.gameObject, .5f);
		form.AddComponent<ReorderablesManager>();
		form.SetActive(true);
		Scene.Frames(3);
		Click(Option(choice, 1));
		Scene.Frames(3);
		// The field is still empty, so b stays hidden even though "not secret" looks true: the
		// empty field's value meets no condition, not even a negated one.
		Assert.False(b.gameObject.activeSelf);
		field.GetComponent<InputField>().text = "abc";
		Scene.Frames(5);
		Assert.True(b.gameObject.activeSelf);
		Assert.Equal(new[] { 0f, -20, -70 }, Ys(a, b, c));
		// Setting "secret" clears b.active at once, and c moves up to -20 while b is still visible
		// during its 0.5 s fade-out. b is deactivated only after that.
		field.GetComponent<InputField>().text = "secret";
		Assert.False(b.active);
		Scene.Frames(3);
		Assert.Equal(-20, Pos(c).y);
		Assert.True(b.gameObject.activeSelf);
		Scene.Frames(3);
		Assert.False(b.gameObject.activeSelf);
	}

	// Job 14: the confirm button waits for a value in every item.
	[Fact]
	public void ConfirmValueButton_EnabledOnceEveryItemHasAValue()
	{
		TextField field = Field();
		MultipleChoice choice = Choice();
		GameObject go = Obj("Confirm", null, 0, 0, false);
		go.AddComponent<ConfirmValueButton>().items = new Item[] { field, choice };
		go.SetActive(true);
		// The button starts disabled. One frame later the choice has its default value 0, but the
		// empty text field still keeps the button disabled.
		Assert.False(Clickable(go.transform));
		Scene.Frames(1);
		Assert.Equal<object>(0, choice.value);
		Assert.False(Clickable(go.transform));
		Click(Option(choice, 2));
		Assert.Equal<object>(2, choice.value);
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => Option(choice, i).interactable));
		// Once the field also has a value, every item has one and the button becomes clickable.
		field.GetComponent<InputField>().text = "Ada";
		Assert.Equal("Ada", field.value);
		Assert.True(Clickable(go.transform));
	}

	/// <summary>
	/// A text whose entry is taken by index from the current language's texts. It is created
	/// inactive so the index is set before it wakes.
	/// </summary>
	MultilangText Lang(int index)
	{
		MultilangText text = Obj("Text", null, 0, 0, false).AddComponent<MultilangText>();
		text.index = index;
		return text;
	}

	// Job 15: the part is replaced, and again after a language change.
	[Fact]
	public void EditableText_ReplacesItsPartAgainAfterALanguageChange()
	{
		// The language is static and shared, so each language test sets it first.
		MultilangText.ChangeLanguage("English");
		MultilangText text = Lang(3);
		EditableText editable = text.gameObject.AddComponent<EditableText>();
		editable.parts = new[] { new EditableText.EditablePart { key = "score", target = "{score}" } };
		text.gameObject.SetActive(true);
		// The second update replaces the part again, giving "Score: 12". After the language
		// changes, the update applies to the new language's text.
		editable.UpdatePart("score", "10");
		editable.UpdatePart("score", "12");
		Assert.Equal("Score: 12", text.text);
		MultilangText.ChangeLanguage("French");
		editable.UpdatePart("score", "5");
		Assert.Equal("Score : 5", text.text);
	}

	// Job 16: every text follows the language; messages come through the system file.
	[Fact]
	public void MultilangText_ChangeLanguageUpdatesEveryTextAndTheMessages()
	{
		MultilangText.ChangeLanguage("English");
		// Entries 0 and 2 are texts of the current language. Changing the language rewrites every
		// active text as well as the messages that HardCodedMessages returns.
		MultilangText error = Lang(0), quit = Lang(2);
		error.gameObject.SetActive(true);
		quit.gameObject.SetActive(true);
		Assert.Equal("Something went wrong.", error.text);
		Assert.Equal("Settings saved.", HardCodedMessages.GetMessage("saved"));
		MultilangText.ChangeLanguage("French");
		Assert.Equal("Une erreur est survenue.", error.text);
		Assert.Equal("Quitter le jeu ?", quit.text);
		Assert.Equal("Quitter le jeu ?", HardCodedMessages.GetMessage("quit"));
	}

	[Fact]
	public void MultilangText_MissingLanguageKeepsThePrevious_UnknownMessageGivesTheFirst()
	{
		MultilangText.ChangeLanguage("English");
		MultilangText saved = Lang(1), outside = Lang(9);
		saved.gameObject.SetActive(true);
		outside.gameObject.SetActive(true);
		// An index past the last entry gives an empty text.
		Assert.Equal("", outside.text);
		// An unknown message type gives the first message.
		Assert.Equal("Something went wrong.", HardCodedMessages.GetMessage("no such type"));
		// A language with no entries leaves the texts and the messages as they were.
		MultilangText.ChangeLanguage("Klingon");
		Assert.Equal("Settings saved.", saved.text);
		Assert.Equal("Quit the game?", HardCodedMessages.GetMessage("quit"));
	}

	void Data()
	{
		// A unique temporary folder is used as persistentDataPath, so each test's settings file
		// stays apart from the others. Dispose deletes the folder.
		m_dir = Path.Combine(Path.GetTempPath(), "helper-tests-" + System.Guid.NewGuid());
		Directory.CreateDirectory(m_dir);
		Application.persistentDataPath = m_dir;
	}

	/// <summary>
	/// A slider from 0 to 1 drives the mixer's "Volume" in dB between min -40 and max 0. Its
	/// GameObject is woken at the end, after the fields are set.
	/// </summary>
	VolumeSetting Volume(string name, AudioMixer mixer)
	{
		GameObject go = Obj(name, null, 0, 0, false);
		VolumeSetting volume = go.AddComponent<VolumeSetting>();
		volume.group = new AudioMixerGroup(mixer);
		volume.parameter = "Volume";
		volume.min = -40;
		volume.max = 0;
		go.SetActive(true);
		return volume;
	}

	/// <summary>
	/// The settings file path is relative to persistentDataPath. One frame lets the manager load
	/// it.
	/// </summary>
	GameSettingsManager Settings(params Setting[] settings)
	{
		GameObject go = Obj("Settings", null, 0, 0, false);
		GameSettingsManager manager = go.AddComponent<GameSettingsManager>();
		Scene.Set(manager, "m_filePath", "settings.dat");
		Scene.Set(manager, "m_settings", settings);
		go.SetActive(true);
		Scene.Frames(1);
		return manager;
	}

	/// <summary>
	/// Fails the test if the parameter was never set, and otherwise returns its dB value.
	/// </summary>
	static float Db(AudioMixer mixer) { float db; Assert.True(mixer.GetFloat("Volume", out db)); return db; }

	// Job 17: a moved volume is saved, and a new run loads it into the slider and the mixer.
	[Fact]
	public void Settings_SaveTheVolumeAndLoadItBack()
	{
		Data();
		AudioMixer mixer = new AudioMixer(), next = new AudioMixer();
		VolumeSetting music = Volume("Music", mixer);
		Settings(music);
		// 0.5 gives -40 + 40 × 0.5 = -20, sent to the mixer at once. The file exists after 0.75 s,
		// since saving waits 0.7 s after the last move.
		music.GetComponent<Slider>().value = .5f;
		Near(-20, Db(mixer));
		Scene.Frames(3, .25f);
		Assert.True(File.Exists(Path.Combine(m_dir, "settings.dat")));
		// A second run with a new mixer loads 0.5 into the slider and sends -20.
		VolumeSetting again = Volume("Music", next);
		Settings(again);
		Assert.Equal(.5f, again.GetComponent<Slider>().value);
		Near(-20, Db(next));
	}

	[Fact]
	public void Settings_KeepUnknownEntriesInTheFile()
	{
		Data();
		string file = Path.Combine(m_dir, "settings.dat");
		// The file holds Music at 0.25 and an entry that no setting claims.
		DataManager.SaveBinaryData(file, new Dictionary<string, object> { { "Music", .25f }, { "Other", "kept" } });
		AudioMixer mixer = new AudioMixer();
		Settings(Volume("Music", mixer)).Save();
		// Loading 0.25 gives -40 + 40 × 0.25 = -30. Save writes Music back and keeps "Other"
		// untouched.
		Near(-30, Db(mixer));
		Dictionary<string, object> saved;
		DataManager.LoadBinaryData(file, out saved);
		Assert.Equal<object>("kept", saved["Other"]);
		Assert.Equal<object>(.25f, saved["Music"]);
	}

	[Fact]
	public void SliderSetting_ReportsAChangeOnly0_7sAfterTheLastMove()
	{
		VolumeSetting voice = Volume("Voice", new AudioMixer());
		Slider slider = voice.GetComponent<Slider>();
		int changes = 0;
		voice.onChanged += () => changes++;
		slider.value = .3f;
		Scene.Frames(2, .25f);
		// The second move comes 0.5 s after the first, and another 0.5 s later no change has been
		// reported. At 0.75 s after it, exactly one change is reported, and later frames add none.
		slider.value = .6f;
		Scene.Frames(2, .25f);
		Assert.Equal(0, changes);
		Scene.Frames(1, .25f);
		Assert.Equal(1, changes);
		Scene.Frames(4, .25f);
		Assert.Equal(1, changes);
	}

	[Fact]
	public void VolumeSetting_SendsMinus80AtZeroAndLerpsBetweenMinAndMaxOtherwise()
	{
		AudioMixer mixer = new AudioMixer();
		VolumeSetting volume = Volume("Sfx", mixer);
		// The slider starts at 0, which sends -80, not the minimum of -40.
		Near(-80, Db(mixer));
		// InitializeValue 0.25 gives -30. 0.01 gives -40 + 40 × 0.01 = -39.6, and 1 gives 0.
		volume.InitializeValue(.25f);
		Near(-30, Db(mixer));
		Slider slider = volume.GetComponent<Slider>();
		slider.value = .01f;
		Near(-39.6f, Db(mixer));
		slider.value = 1;
		Near(0, Db(mixer));
		slider.value = 0;
		Near(-80, Db(mixer));
	}

	PanelsManager Panels(out PanelItem[] panels)
	{
		GameObject root = Obj("Panels", null, 800, 600, false);
		// Three 800×600 panels under a root scaled by 2. One frame after waking, only the first
		// panel is shown.
		panels = new[] { "Main", "Options", "Credits" }.Select(n => Obj(n, root, 800, 600).AddComponent<PanelItem>()).ToArray();
		root.transform.localScale = new Vector3(2, 2, 1);
		PanelsManager manager = root.AddComponent<PanelsManager>();
		root.SetActive(true);
		Scene.Frames(1);
		return manager;
	}

	static bool Blocked(PanelItem panel) { return panel.transform.FindChild("Blocker").gameObject.activeSelf; }
	static bool[] Shown(PanelItem[] panels) { return panels.Select(p => p.gameObject.activeSelf).ToArray(); }

	// Job 18: panels slide in and out, with clicks blocked during the move.
	[Fact]
	public void Panels_SlideInAndOutBlockingClicksDuringTheMove()
	{
		PanelItem[] p;
		PanelsManager manager = Panels(out p);
		Assert.Equal(new[] { true, false, false }, Shown(p));
		manager.ActivatePanel("Options");
		// The new panel starts at x = 1200 and is at 600 after 0.15 s, so it reaches 0 at 0.3 s.
		// During the move both panels show their blocker, and the blocker keeps a scale of one
		// despite the root's scale of 2.
		Near(1200, Pos(p[1]).x);
		Scene.Frames(1, .15f);
		Near(600, Pos(p[1]).x);
		Assert.True(Blocked(p[1]) && Blocked(p[0]));
		Assert.Equal(Vector3.one, p[1].transform.FindChild("Blocker").localScale);
		Scene.Frames(1, .15f);
		Near(0, Pos(p[1]).x);
		Assert.False(Blocked(p[1]));
		Assert.Equal(new[] { false, true, false }, Shown(p));
		// Going back shows Main at once while Options is blocked and slides out to 1200. After
		// that Options is hidden and Main is unblocked.
		manager.ActivatePanel(0);
		Assert.True(p[0].gameObject.activeSelf && Blocked(p[1]));
		Scene.Frames(2, .15f);
		Near(1200, Pos(p[1]).x);
		Assert.Equal(new[] { true, false, false }, Shown(p));
		Assert.False(Blocked(p[0]));
	}

	[Fact]
	public void Panels_IgnoreOutOfRangeUnknownAndMidMoveRequests()
	{
		PanelItem[] p;
		PanelsManager manager = Panels(out p);
		// Indices 3 and -1 and an unknown name change nothing.
		manager.ActivatePanel(3);
		manager.ActivatePanel(-1);
		manager.ActivatePanel("Nowhere");
		Assert.Equal(new[] { true, false, false }, Shown(p));
		Assert.False(Blocked(p[0]));
		manager.ActivatePanel(2);
		Scene.Frames(1, .15f);
		// This request comes in the middle of the move to Credits and is ignored, so Credits ends
		// up as the only panel shown.
		manager.ActivatePanel(1);
		Scene.Frames(4, .15f);
		Assert.Equal(new[] { false, false, true }, Shown(p));
	}

	TabsManager Tabs(int start, out Tab[] tabs)
	{
		tabs = new Tab[3];
		for (int i = 0; i < 3; i++)
		{
			// Each tab has a Content child and a Button child, and its root fades from alpha 0 to
			// 1.
			GameObject go = Obj("Tab" + i, null, 0, 0, false);
			Obj("Content", go);
			Obj("Button", go).AddComponent<Button>();
			FadeIn(go);
			tabs[i] = go.AddComponent<Tab>();
			go.SetActive(true);
		}
		GameObject root = Obj("Tabs", null, 0, 0, false);
		// The root stays inactive until start and tabs are set, so the manager wakes with them. A
		// start of -1 selects no tab.
		TabsManager manager = root.AddComponent<TabsManager>();
		manager.start = start;
		manager.tabs = tabs;
		root.SetActive(true);
		return manager;
	}

	static bool[] Contents(Tab[] tabs) { return tabs.Select(t => t.content.activeSelf).ToArray(); }

	// Job 19: Select swaps contents at the end of the transition; InstantSelect at once.
	[Fact]
	public void Tabs_SelectSwitchesAtTheEndOfTheTransition_InstantSelectAtOnce()
	{
		Tab[] t;
		TabsManager manager = Tabs(0, out t);
		// After a second the start tab's content is shown and its fade has reached alpha 1.
		Scene.Frames(4, .25f);
		Assert.Equal(new[] { true, false, false }, Contents(t));
		Near(1, Alpha(t[0]));
		int called = 0;
		// The buttons switch at once: the new tab's button is disabled and the old one is enabled.
		manager.Select(1, () => called++);
		Assert.True(t[0].button.interactable && !t[1].button.interactable);
		Scene.Frames(2, .25f);
		// The old tab fades out while the new one fades in, each over 1 s. The contents swap and
		// the callback runs only when the transition ends.
		Near(.5f, Alpha(t[0]));
		Assert.Equal(new[] { true, false, false }, Contents(t));
		Scene.Frames(2, .25f);
		Assert.Equal(1, called);
		Assert.Equal(1, manager.current);
		Assert.Equal(new[] { false, true, false }, Contents(t));
		Near(1, Alpha(t[1]));
		// InstantSelect swaps contents and buttons at once and sets the old tab's alpha straight
		// to 0.
		manager.InstantSelect(2);
		Assert.Equal(new[] { false, false, true }, Contents(t));
		Near(0, Alpha(t[1]));
		Assert.True(t[1].button.interactable && !t[2].button.interactable);
	}

	[Fact]
	public void Tabs_IgnoreARequestDuringATransition_AndSwitchInstantlyFromNone()
	{
		Tab[] t, u;
		TabsManager manager = Tabs(0, out t);
		manager.Select(1);
		// This request arrives during the transition and is ignored, even though tab 2's button is
		// clickable. Once the transition has ended, the same request works.
		manager.Select(2);
		Assert.True(t[2].button.interactable);
		Scene.Frames(4, .25f);
		Assert.Equal(new[] { false, true, false }, Contents(t));
		manager.Select(2);
		Scene.Frames(4, .25f);
		Assert.Equal(2, manager.current);
		// With no tab selected at start, no content is shown. Selecting a tab then switches at
		// once and runs the callback straight away.
		TabsManager none = Tabs(-1, out u);
		Assert.Equal(new[] { false, false, false }, Contents(u));
		int called = 0;
		none.Select(1, () => called++);
		Assert.Equal(1, called);
		Assert.Equal(new[] { false, true, false }, Contents(u));
	}

	// Job 20: the button shrinks while pressed; scroll reset; a graphic that draws nothing.
	[Fact]
	public void ScalableButton_ScrollRectUtilities_NonDrawingGraphic()
	{
		ScalableButton button = Obj("Press").AddComponent<ScalableButton>();
		button.OnPointerDown(new PointerEventData());
		Scene.Frames(2, .05f);
		// After 0.1 s pressed, the y scale is 0.9 and z stays 1. Releasing the button returns the
		// scale to 1.
		Near(.9f, button.transform.localScale.y);
		Near(1, button.transform.localScale.z);
		button.OnPointerUp(new PointerEventData());
		Scene.Frames(2, .05f);
		Near(1, button.transform.localScale.x);
		button.OnPointerDown(new PointerEventData());
		Scene.Frames(2, .05f);
		// Leaving the button while it is pressed starts it back towards 1, so 0.05 s later its
		// scale lies between the pressed and the full size.
		button.OnPointerExit(new PointerEventData());
		Scene.Frames(1, .05f);
		Assert.InRange(button.transform.localScale.x, .91f, .99f);
		// Deactivating the button sets its scale straight back to 1.
		button.gameObject.SetActive(false);
		Near(1, button.transform.localScale.x);

		RectTransform content = (RectTransform)Obj("Content").transform;
		content.anchoredPosition = new Vector2(5, -40);
		ScrollRectUtilities scroll = Obj("Scroll").AddComponent<ScrollRectUtilities>();
		scroll.GetComponent<ScrollRect>().content = content;
		// ResetValue puts the content back at position zero.
		scroll.ResetValue();
		Assert.Equal(Vector2.zero, content.anchoredPosition);

		NonDrawingGraphic graphic = Obj("Hit").AddComponent<NonDrawingGraphic>();
		VertexHelper mesh = new VertexHelper();
		mesh.AddVert(Vector3.zero);
		// OnPopulateMesh is protected, so it is called through reflection. The graphic clears the
		// mesh it is given, leaving 0 vertices where one had been added.
		typeof(Graphic).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(graphic, new object[] { mesh });
		Assert.Equal(0, mesh.currentVertCount);
		Assert.Same(graphic, graphic.GetComponent<Graphic>());
	}
}
