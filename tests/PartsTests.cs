/*
 * Tests the parts that work without a started game: the village generator on a bare grid and the
 * bar, slider, scrollbar and billboard display components. Each display test clears the host,
 * builds the component on a fresh GameObject and gives it child transforms through Add and Child.
 * Run advances the host in 0.05-second frames so that animations move by time. Assertions take
 * samples midway, with ranges, and again after the animation has settled, with exact values.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The parts that need no scene: the village generator and the display components that no
/// game code drives.
/// </summary>
public class PartsTests
{
    static T Add<T>(out GameObject go) where T : Component
    {
        go = new GameObject("part");
        return go.AddComponent<T>();
    }

    static Transform Child(GameObject parent)
    {
        GameObject child = new GameObject("child");
        child.transform.SetParent(parent.transform);
        return child.transform;
    }

    /// <summary>
    /// Steps t in float increments, so the frame count is seconds / 0.05 give or take one from
    /// rounding. This is one reason the midway checks use ranges.
    /// </summary>
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
            Host.Frame(0.05f);
    }

    [Fact]
    public void GeneratorPlacesTheSeedAndKeepsTheGaps()
    {
        for (int seed = 0; seed < 20; seed++)
        {
            Random.InitState(seed);
            OverworldGenerator g = new OverworldGenerator(64, 64);
            g.generate(12, 3, 3, 3);
            Assert.Equal(12, g.boxes.Count);
            // For every seed the first box is the 5×5 one at (32, 32), and every later box is 3×3.
            Assert.Equal((32, 32, 5, 5), (g.boxes[0].x, g.boxes[0].y, g.boxes[0].width, g.boxes[0].height));
            int used = 0;
            for (int i = 0; i < g.boxes.Count; i++)
            {
                Box a = g.boxes[i];
                used += a.width * a.height;
                if (i > 0)
                {
                    // Later boxes keep 3 cells from every edge. On a 64-cell side a 3-wide box can
                    // start from x 3 up to 58, since 58 + 3 + 3 = 64.
                    Assert.True(a.x >= 3 && a.y >= 3 && a.x + a.width + 3 <= 64 && a.y + a.height + 3 <= 64);
                    Assert.Equal((3, 3), (a.width, a.height));
                }
                for (int x = a.x; x < a.x + a.width; x++)
                    for (int y = a.y; y < a.y + a.height; y++)
                        Assert.Equal(i + 1, g.field[x + y * 64]);
                for (int j = 0; j < i; j++)
                {
                    Box b = g.boxes[j];
                    // Two boxes must have a gap of at least 3 cells along x or along y. Boxes that
                    // touch or overlap fail.
                    Assert.True(a.x >= b.x + b.width + 3 || b.x >= a.x + a.width + 3
                        || a.y >= b.y + b.height + 3 || b.y >= a.y + a.height + 3);
                }
            }
            // Counting the zero cells shows that nothing outside the boxes was marked. With 12
            // boxes this gives 4096 - (25 + 11 × 9) = 3972.
            Assert.Equal(64 * 64 - used, System.Array.FindAll(g.field, v => v == 0).Length);
        }
    }

    [Fact]
    public void GeneratorStopsWhenNothingFits()
    {
        Random.InitState(0);
        OverworldGenerator g = new OverworldGenerator(12, 12);
        // On a 12×12 grid no second box fits with its gaps, so generate has to return with only
        // the first box.
        g.generate(12, 3, 3, 3);
        Assert.Single(g.boxes);
    }

    [Fact]
    public void AnimatedBarMovesToTheValueOverASecond()
    {
        Host.Clear();
        AnimatedBarDisplay display = Add<AnimatedBarDisplay>(out GameObject go);
        display.bar = Child(go);
        display.number = Child(go).gameObject.AddComponent<TextMesh>();
        Host.Frame(0.05f);
        // The value 40 against a reference of 80 settles at scale 0.5 and the text "40". After
        // half a second the bar must be about halfway, between 0.2 and 0.3, with the number
        // between 16 and 24.
        display.Set(40, 80);
        Run(0.5f);
        Assert.InRange(display.bar.localScale.x, 0.2f, 0.3f);
        Assert.InRange(int.Parse(display.number.text), 16, 24);
        Run(0.6f);
        Assert.Equal(0.5f, display.bar.localScale.x);
        Assert.Equal("40", display.number.text);

        // A value above the reference, 200 against 80, settles at scale 1 and no more.
        display.Set(200, 80);
        Run(1.1f);
        Assert.Equal(1f, display.bar.localScale.x);
        // A reference of 0 must leave the shown bar at 1 at once. A value of 0 after that animates
        // the bar to 0 with the text "0".
        display.SetReference(0);
        Assert.Equal(1f, display.bar.localScale.x);
        display.SetValue(0);
        Run(1.1f);
        Assert.Equal(0f, display.bar.localScale.x);
        Assert.Equal("0", display.number.text);
    }

    [Fact]
    public void SliderbarShowsTheClampedValueAndItsDelta()
    {
        Host.Clear();
        Sliderbar bar = Add<Sliderbar>(out GameObject go);
        bar.bar = Child(go).gameObject;
        bar.delta = Child(go).gameObject;
        Run(1.1f);
        // With no value set, the bar settles at width 2. The width is twice the value, so 0.25
        // gives 0.5.
        Assert.Equal(2f, bar.bar.transform.localScale.x);
        bar.SetValue(0.25f);
        Run(0.5f);
        Assert.Equal(0.5f, bar.bar.transform.localScale.x);
        // The delta bar is near 0.75 halfway through, half of the 1.5 between widths 2 and 0.5,
        // and at 0 once the move has settled.
        Assert.InRange(bar.delta.transform.localScale.x, 0.6f, 0.9f);
        Run(0.6f);
        Assert.Equal(0.5f, bar.bar.transform.localScale.x);
        Assert.Equal(0f, bar.delta.transform.localScale.x);
        // A new value during the animation starts from the width shown, 1.25, not from 0.5.
        bar.SetValue(1f);
        Run(0.5f);
        bar.SetValue(0.5f);
        Run(0.05f);
        Assert.Equal(1f, bar.bar.transform.localScale.x);
        Assert.InRange(bar.delta.transform.localScale.x, 0.15f, 0.3f);
        // A negative value is clamped, so the bar ends at width 0.
        bar.SetValue(-3f);
        Run(1.1f);
        Assert.Equal(0f, bar.bar.transform.localScale.x);
    }

    [Fact]
    public void ScrollbarClampsToItsTrackAndGivesItsValue()
    {
        Host.Clear();
        GameObject track = new GameObject("track");
        track.transform.position = new Vector3(10, 0, 0);
        Transform knob = Child(track);
        Scrollbar scroll = knob.gameObject.AddComponent<Scrollbar>();
        scroll.min = new Vector2(2, 0);
        scroll.max = new Vector2(-2, 0);
        // Min lies on +x and max on -x of the track at x 10. World x 11 becomes local x 1 with y
        // and z dropped, and the value is (2 - 1) / (2 - (-2)) = 0.25.
        scroll.position(new Vector3(11, 5, 3));
        Assert.Equal(new Vector3(1, 0, 0).ToString(), knob.localPosition.ToString());
        Assert.Equal(0.25f, scroll.value());
        // World x 30 would be local x 20, so the knob is clamped to min at 2, where the value is
        // 0.
        scroll.position(new Vector3(30, 0, 0));
        Assert.Equal(2f, knob.localPosition.x);
        Assert.Equal(0f, scroll.value());
    }

    [Fact]
    public void SliderKeepsItsMarkerOnTheTrack()
    {
        Host.Clear();
        Slider slider = Add<Slider>(out GameObject go);
        slider.marker = Child(go);
        // The two checks fit value = 0.5 + 2·x: a value of 2 is clamped to 1 with the marker at x
        // 0.25, and a marker at x 0.05 gives 0.6. The marker's y is forced back to 0.
        slider.setValue(2f);
        Assert.Equal(1f, slider.value);
        Assert.Equal(0.25f, slider.marker.localPosition.x);
        slider.setMarker(new Vector3(0.05f, 7, 0));
        Assert.InRange(slider.value, 0.59f, 0.61f);
        Assert.Equal(0f, slider.marker.localPosition.y);
    }

    [Fact]
    public void BillboardTurnsAwayFromTheCamera()
    {
        Host.Clear();
        // The camera is 50 units straight above the origin and the board is 10 units along +x.
        // After one frame the board's z axis must point along +x, away from the camera, with its y
        // axis still up.
        new GameObject("camera").AddComponent<Camera>().transform.position = new Vector3(0, 50, 0);
        Billboard board = Add<Billboard>(out GameObject go);
        go.transform.position = new Vector3(10, 0, 0);
        Host.Frame(0.05f);
        Vector3 forward = board.transform.rotation * Vector3.forward;
        Vector3 up = board.transform.rotation * Vector3.up;
        Assert.True(forward.x > 0.99f, forward.ToString());
        Assert.True(up.y > 0.99f, up.ToString());
    }
}
