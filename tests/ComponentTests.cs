/*
 * Tests single UI and layout components built directly on new GameObjects rather than through the
 * app's screens. Helpers create objects inactive, add and configure components, then activate
 * them, so their start-up code runs after the fields are set. Input comes from the static Input
 * fields (mouse position and button, touches) together with scene.Frames, and results are read
 * from logs, transforms, renderers, colliders and the scene's output.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Com.GalriRex.UI;
using UnityEngine;
using Xunit;

// Components that the start's scene doesn't hold, in a scene of the engine stand-in.
public class ComponentTests {
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own scene.
    /// </summary>
    TestScene scene = new TestScene(false);

    /// <summary>
    /// Creates the object inactive and placed under parent, so components added next can be
    /// configured before activation.
    /// </summary>
    static GameObject Inactive(string name, Vector3 position, Transform parent = null) {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Builds a 2D input camera at z -10 using the Default layer mask, activates it only after mode
    /// and masks are set, and returns the Camera that InputCamera exposes.
    /// </summary>
    static Camera MainCamera() {
        var go = Inactive("Main Camera", new Vector3(0, 0, -10));
        var input = go.AddComponent<InputCamera>();
        input.layerMasks = new[] { "Default" };
        input.mode = InputCamera.Mode.TwoD;
        go.SetActive(true);
        return input.camera;
    }

    /// <summary>
    /// An element at depth z with a 2D box collider; clicks are logged as "z click" and
    /// interactions as "z state", so the log records the order in which elements get events.
    /// </summary>
    static InputElement Element(float z, List<string> log) {
        var go = Inactive("element" + z, new Vector3(0, 0, z));
        go.AddComponent<BoxCollider2D>();
        var element = go.AddComponent<InputElement>();
        element.OnClick += (e, item) => log.Add(z + " click");
        element.OnInteraction += (e, item) => log.Add(z + " " + item.state);
        go.SetActive(true);
        return element;
    }

    /// <summary>
    /// One press: button down at screen for a frame, an optional hold, a frame at release with the
    /// button still down, then a frame with the button up.
    /// </summary>
    void Press(Vector3 screen, Vector3 release, int holdMilliseconds = 0) {
        Input.mousePosition = screen;
        Input.mouseButton = true;
        scene.Frames();
        Thread.Sleep(holdMilliseconds);
        Input.mousePosition = release;
        scene.Frames();
        Input.mouseButton = false;
        scene.Frames();
    }

    [Fact]
    public void ATapReachesTheNearestElementFirstAndOneThatConsumesItLeavesTheRestACancel() {
        MainCamera();
        var log = new List<string>();
        var near = Element(-1, log);
        Element(0, log);
        // Both elements sit at x,y 0 under this screen point.
        var centre = new Vector3(540, 960);
        Press(centre, centre);
        // The element at z -1 is nearer the camera at z -10, so it gets Down first and, consuming
        // the input, leaves the element at 0 a Cancel; both get Drag, then the near one gets click
        // and Up while the other gets another Cancel.
        Assert.Equal(new[] { "-1 Down", "0 Cancel", "-1 Drag", "0 Drag", "-1 click", "-1 Up", "0 Cancel" }, log);
        log.Clear();
        // With ConsumeInput off, the far element gets the click as well.
        near.ConsumeInput = false;
        Press(centre, centre);
        Assert.Contains("0 click", log);
        log.Clear();
        // With a global hook that returns false only for near, the log holds no Down, Up or click
        // entry from either element.
        InputCamera.globalHook = (element, item) => element != near;
        Press(centre, centre);
        Assert.DoesNotContain(log, entry => entry.Contains("click") || entry.Contains("Up") || entry.Contains("Down"));
        InputCamera.globalHook = null;
        log.Clear();
        // A release 150 pixels from the press, and a press held for a second, both end without a
        // click for the near element, which still gets Up.
        Press(centre, centre + new Vector3(0, 150));
        Press(centre, centre, 1000);
        Assert.DoesNotContain("-1 click", log);
        Assert.Contains("-1 Up", log);
    }

    /// <summary>
    /// The TextInputElement is fetched rather than added, so adding TextMeshInputRenderer must
    /// bring it along.
    /// </summary>
    static TextInputElement Field(TextInputElement.ValidationType type = TextInputElement.ValidationType.TEXT) {
        var go = Inactive("field", Vector3.zero);
        go.AddComponent<TextMesh>();
        go.AddComponent<TextMeshInputRenderer>();
        var field = go.GetComponent<TextInputElement>();
        field.type = type;
        go.SetActive(true);
        return field;
    }

    [Fact]
    public void TextFieldsCleanAndCutWhatIsTyped() {
        var numeric = Field(TextInputElement.ValidationType.NUMERIC);
        // Numeric fields drop non-digits and leading zeros: "0a07" becomes "7", and empty text
        // becomes "0".
        numeric.SetText("0a07");
        Assert.Equal("7", numeric.GetText());
        numeric.SetText(string.Empty);
        Assert.Equal("0", numeric.GetText());
        var alphaNumeric = Field();
        alphaNumeric.forceAlphaNumeric = true;
        // forceAlphaNumeric keeps letters, digits and spaces: "a-b c!" becomes "ab c".
        alphaNumeric.SetText("a-b c!");
        Assert.Equal("ab c", alphaNumeric.GetText());
        var field = Field();
        field.maxLength = 6;
        field.invalidCharacters.Add("x");
        // The listed "x" and the surrogate pair are removed, leaving "a-c!defgh", which maxLength
        // 6 cuts to "a-c!de".
        field.SetText("ax\ud83d\ude00-c!defgh");
        Assert.Equal("a-c!de", field.GetText());
        field.type = TextInputElement.ValidationType.PASSWORD;
        // PASSWORD shows one asterisk for each of the six stored characters.
        Assert.Equal("******", field.GetDisplayText());
    }

    [Fact]
    public void TextFieldsCheckTheirTextAndShowIt() {
        var field = Field();
        var text = field.GetComponent<TextMesh>();
        // Text set with true fails validation and shows in red; input start clears it, and it
        // comes back when input stops with nothing typed.
        field.SetText("Name", true);
        Assert.False(field.Validate());
        scene.Frames();
        Assert.Equal("<color=\"#FF0000\">Name</color>", text.text);
        field.StartInput();
        Assert.Equal(string.Empty, field.GetText());
        TouchScreenKeyboard.current.text = "ab";
        // A 0.4 s frame shows typed text in white with a bar after it; a further 0.2 s frame hides
        // the bar.
        scene.Frames(1, 0.4f);
        Assert.Equal("<color=\"#FFFFFF\">ab|</color>", text.text);
        scene.Frames(1, 0.2f);
        Assert.Equal("<color=\"#FFFFFF\">ab</color>", text.text);
        field.StopInput();
        // "ab" fails validation and "abc" passes.
        Assert.False(field.Validate());
        field.SetText("abc");
        Assert.True(field.Validate());
        field.SetText(string.Empty);
        field.StartInput();
        field.StopInput();
        Assert.Equal("Name", field.GetText());
        var email = Field(TextInputElement.ValidationType.EMAIL);
        // Mixed case passes, while "ann@example", with nothing after a dot in the domain, fails.
        email.SetText("Ann@Example.org");
        Assert.True(email.Validate());
        email.SetText("ann@example");
        Assert.False(email.Validate());
    }

    [Fact]
    public void ADragScrollsTheContentWithinItsBounds() {
        MainCamera();
        var area = Inactive("area", Vector3.zero);
        area.AddComponent<ScrollArea>();
        // The view is 2 by 8 units, and the 20 rows run from y 0 down to -19.
        area.GetComponent<BoxCollider2D>().size = new Vector2(2, 8);
        var content = Inactive("content", Vector3.zero, area.transform);
        for (int i = 0; i < 20; i++) {
            var row = Inactive("row", new Vector3(0, -i), content.transform);
            row.AddComponent<SpriteRenderer>();
            row.SetActive(true);
        }
        area.GetComponent<ScrollArea>().target = content.transform;
        area.SetActive(true);
        content.SetActive(true);
        scene.Frames();
        var centre = new Vector3(540, 960);
        // Here a 672-pixel upward drag moves the content 3.5 units.
        Press(centre, centre + new Vector3(0, 672));
        Assert.Equal(3.5f, content.transform.localPosition.y, 0.01);
        for (int i = 0; i < 3; i++) {
            Press(centre, centre + new Vector3(0, 672));
        }
        // Three more drags would reach 14, but the content stops at 12; four drags down then
        // return it to 0 and no lower.
        Assert.Equal(12, content.transform.localPosition.y, 0.01);
        for (int i = 0; i < 4; i++) {
            Press(centre, centre - new Vector3(0, 672));
        }
        Assert.Equal(0, content.transform.localPosition.y, 0.01);
    }

    [Fact]
    public void APinchReportsStartAdjustAndEnd() {
        var events = new List<PinchGesture.PinchEvent>();
        Action<PinchGesture.PinchEvent> record = e => events.Add(e);
        PinchGesture.Pinch += record;
        Inactive("pinch", Vector3.zero).AddComponent<PinchGesture>().gameObject.SetActive(true);
        foreach (var distance in new[] { 200, 230, 220 }) {
            // One touch at the origin and one at x, so the distance between them equals x.
            Input.touches = new[] { new Touch(), new Touch { position = new Vector2(distance, 0) } };
            scene.Frames();
        }
        Input.touches = new[] { new Touch(), new Touch { position = new Vector2(250, 0), phase = TouchPhase.Ended } };
        scene.Frames();
        Input.touches = new[] { new Touch(), new Touch { position = new Vector2(100, 0) } };
        scene.Frames();
        Input.touches = new Touch[0];
        scene.Frames();
        PinchGesture.Pinch -= record;
        // Each event is state, distance, change since the last event and change since start: 200
        // to 230 gives 30 and 30, 230 to 220 gives -10 and 20, the Ended touch at 250 gives 30 and
        // 50; a new pair at 100 starts again, and no touches ends it unchanged.
        Assert.Equal("Start 200 0 0,Adjust 230 30 30,Adjust 220 -10 20,End 250 30 50,Start 100 0 0,End 100 0 0",
            string.Join(",", events.ConvertAll(e => e.state + " " + e.distance + " " + e.delta + " " + e.absolute)));
    }

    [Fact]
    public void LayoutHelpersFollowTheCamera() {
        var main = MainCamera();
        var aligner = Inactive("aligner", new Vector3(0, 1, 0)).AddComponent<CameraAligner>();
        aligner.horizontal = 1;
        aligner.useHorizontal = true;
        aligner.horizontalOffset = -0.5f;
        aligner.gameObject.SetActive(true);

        var view = Inactive("view", Vector3.zero, main.transform).AddComponent<NormalisedViewCamera>();
        view.parentCamera = main;
        view.topLeft = new Vector3(-1, 2, 1);
        view.bottomRight = new Vector3(1, -2, 1);
        view.gameObject.SetActive(true);

        var fitted = Inactive("fitted", Vector3.zero).AddComponent<ColliderFitter>();
        Inactive("sprite", new Vector3(1, 0), fitted.transform).AddComponent<SpriteRenderer>().size = new Vector2(2, 4);
        fitted.offsetMaxX = 0.5f;
        fitted.gameObject.SetActive(true);
        fitted.transform.GetChild(0).gameObject.SetActive(true);
        // The sprite at x 1 with width 2 spans 0 to 2; offsetMaxX 0.5 stretches that to 2.5, so
        // the box is 2.5 by 4 centred at x 1.25.
        fitted.Align();

        var item = Inactive("item", Vector3.zero).AddComponent<DistanceMenuItem>();
        item.background = Inactive("background", new Vector3(0.5f, 0), item.transform).AddComponent<SpriteRenderer>();
        item.gameObject.AddComponent<BoxCollider2D>();
        item.autoScale = true;
        item.gameObject.SetActive(true);

        var font = Inactive("font", Vector3.zero).AddComponent<FontSettings>();
        font.gameObject.AddComponent<TextMesh>();
        font.style = FontSettings.Style.Code;
        // OnDrawGizmos is non-public, so reflection calls it to apply the Code style, asserted
        // below as font size 68.
        typeof(FontSettings).GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(font, null);

        var tick = Inactive("tick", Vector3.zero).AddComponent<TickButton>();
        tick.gameObject.AddComponent<InputElement>();
        tick.target = tick.gameObject.AddComponent<SpriteRenderer>();
        tick.gameObject.SetActive(true);
        // An Up accepted by the tick's input dims the target to alpha 0.2; the thirty 0.1 s frames
        // bring it back to 1.
        tick.input.Accept(new InputItem(main.GetComponent<InputCamera>(), Vector3.zero) { state = InputItem.State.Up });
        Assert.Equal(0.2f, tick.target.color.a, 0.01);
        scene.Frames(30, 0.1f);

        Assert.Equal(1, tick.target.color.a, 0.01);
        // 2.3125 equals 2.8125 plus the -0.5 offset; 2.8125 is also the width asserted for the
        // menu item background.
        Assert.Equal(2.3125f, aligner.transform.position.x, 0.001);
        Assert.Equal(1, aligner.transform.position.y);
        var rect = view.GetComponent<Camera>().rect;
        Assert.Equal(new[] { 0.322f, 0.3f, 0.356f, 0.4f }, new[] { rect.x, rect.y, rect.width, rect.height }, new Near());
        // orthographicSize 2 is half the 4-unit height from topLeft y 2 to bottomRight y -2.
        Assert.Equal(2, view.GetComponent<Camera>().orthographicSize, 0.001);
        var box = fitted.GetComponent<BoxCollider2D>();
        Assert.Equal(new[] { 2.5f, 4, 1.25f, 0 }, new[] { box.size.x, box.size.y, box.offset.x, box.offset.y }, new Near());
        Assert.Equal(2.8125f, item.background.size.x, 0.001);
        Assert.Equal(0.5f, item.boxCollider.offset.x, 0.001);
        Assert.Equal(68, font.text.fontSize);
    }

    /// <summary>
    /// Treats floats within 0.001 as equal; the constant hash keeps hashing from separating values
    /// that compare equal.
    /// </summary>
    class Near : IEqualityComparer<float> {
        public bool Equals(float a, float b) {
            return Math.Abs(a - b) < 0.001;
        }

        public int GetHashCode(float f) {
            return 0;
        }
    }

    [Fact]
    public void TestBedSimulatesARecording() {
        var bed = Inactive("bed", Vector3.zero).AddComponent<TestBed>();
        bed.gameObject.SetActive(true);
        // Twenty one-second frames, each after a real 20 ms sleep, give the bed a recording to
        // measure.
        for (int i = 0; i < 20; i++) {
            Thread.Sleep(20);
            scene.Frames(1, 1);
        }
        bed.distanceAtTime = 0.2f;
        scene.Frames();
        Assert.True(bed._result > 0);
        Assert.Equal(0.2f, bed.timeAtDistance, 0.001);
        // The private recording field is read by reflection; its last point's distance must match,
        // within 1.0, the distance from 0,0 to that point's latitude.
        var points = ((Ghost)typeof(TestBed).GetField("recording", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bed)).points;
        Assert.Equal(points[points.Count - 1].distance, LocationUtils.Distance(0, 0, points[points.Count - 1].latitude, 0), 1.0);
    }

    [Fact]
    public void SpeechGoesToThePhone() {
        Speech.Init();
        Speech.Speek("hello");
        // After Init, Speek writes "speech: ", the text and a newline to the scene's output.
        Assert.Equal("speech: hello\n", scene.output.ToString());
    }
}
