/*
 * Exercises the program end to end. Each test fills a fresh temporary folder with empty files and
 * folders, builds a Program over it, and types command lines through Type. It then checks the
 * returned screen text, which the helpers below break into button positions, labels and the tilt
 * angle. xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
 * deletes that folder with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job, through the start. One class, so the tests run one at a time: the scripts'
// instances and Unity's input are static.
public class PlayerTests : IDisposable
{
    /// <summary>
    /// Created for each test instance and removed in Dispose.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    // Makes the entries (a folder ends with '/') in the test's folder and starts there.
    private Program Start(params string[] entries)
    {
        foreach (string entry in entries)
        {
            string path = Path.Combine(folder, entry);
            // For "a/" the directory part is a itself, so the folder gets made; for "b/1.mp4" the
            // folder b is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!entry.EndsWith("/"))
            {
                // The files are left empty: loading a clip only reads the file and keeps its name.
                File.WriteAllText(path, "");
            }
        }
        return new Program(folder);
    }

    // The shown buttons, top to bottom, as "Y LABEL".
    private static string[] Buttons(string screen)
    {
        // Screen joins with Environment.NewLine, so splitting on '\n' and trimming also drops a
        // trailing '\r'; "button -50 a" becomes "-50 a".
        return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("button ")).Select(l => l.Substring(7)).ToArray();
    }

    private static string[] Labels(string screen)
    {
        // Everything after the first space, so "-50 my clip.mp4" gives "my clip.mp4".
        return Buttons(screen).Select(b => b.Substring(b.IndexOf(' ') + 1)).ToArray();
    }

    private static float Tilt(string screen)
    {
        // Matches digits and dots only, which is enough because an angle is never negative.
        return float.Parse(Regex.Match(screen, @"tilt ([\d.]+)").Groups[1].Value);
    }

    [Fact]
    public void BrowseListsFoldersThenAcceptedFilesAndGrowsTheContent()
    {
        // Seven are shown: the folders a and b and five accepted files. ".hidden", "e.MP4"
        // (upper-case extension) and "f.txt" are left out, and the order within each group is not
        // checked.
        Program program = Start("b/1.mp4", "b/2.mp4", "b/3.mp4", "b/4.mp4", "b/5.mp4", "b/6.mp4", "b/7.mp4", "a/", ".hidden/", "c.ogv", "d.mp4", "e.MP4", "f.txt", "g.mp4", "h.ogv", "i.ogv");
        string screen = program.Screen();

        Assert.Equal(new[] { "-50", "-100", "-150", "-200", "-250", "-300", "-350" }, Buttons(screen).Select(b => b.Split(' ')[0]));
        Assert.Equal(new[] { "a", "b" }, Labels(screen).Take(2).OrderBy(n => n));
        Assert.Equal(new[] { "c.ogv", "d.mp4", "g.mp4", "h.ogv", "i.ogv" }, Labels(screen).Skip(2).OrderBy(n => n));
        Assert.Equal(450, program.content.sizeDelta.y);
        // A long folder that reuses the shown buttons grows the content too.
        program.Type("click b");
        // b holds seven files, as many as the root listing, so every shown button is reused.
        Assert.Equal(450, program.content.sizeDelta.y);
    }

    [Fact]
    public void OpeningFoldersReusesHidesAndBringsBackButtons()
    {
        Program program = Start("a/1.mp4", "a/2.mp4", "a/3.mp4", "a/4.mp4", "b/", "c.ogv");
        string[] files = { "1.mp4", "2.mp4", "3.mp4", "4.mp4" };

        Assert.Equal(new[] { "-50", "-100", "-150", "-200" }, Buttons(program.Type("click a")).Select(b => b.Split(' ')[0]));
        // Back at the root: a, b and c.ogv.
        Assert.Equal(3, Labels(program.Type("up")).Length);
        // An empty folder shows no buttons.
        Assert.Empty(Labels(program.Type("click b")));
        program.Type("up");
        Assert.Equal(files, Labels(program.Type("click a")).OrderBy(n => n));
        // Buttons that listed folders before now choose files.
        foreach (string file in files)
        {
            // A clip chosen while nothing plays loads paused.
            Assert.Contains("clip " + file + " paused", program.Type("click " + file));
        }
    }

    [Fact]
    public void GoingUpListsTheParentAndStopsAtTheRoot()
    {
        Program program = Start("sub/");

        // Going up from the start lists the temporary folder's parent, which includes the folder
        // itself.
        Assert.Contains(Path.GetFileName(folder), Labels(program.Type("up")));
        string screen = program.Type("key R");
        // Each R is expected to climb one level; 50 caps the loop well past any temporary folder's
        // depth.
        for (int i = 0; i < 50 && !screen.Contains("go-up off"); i++)
        {
            screen = program.Type("key R");
        }
        Assert.Contains("go-up off", screen);
        // At the root neither up nor R changes the screen.
        Assert.Equal(screen, program.Type("up"));
        Assert.Equal(screen, program.Type("key R"));
    }

    [Fact]
    public void ChoosingAClipStopsTheOldOneAndKeepsPlayingOrPaused()
    {
        Program program = Start("a.ogv", "b.mp4");

        Assert.Contains("clip a.ogv paused, sound a.ogv paused", program.Type("click a.ogv"));
        MovieTexture first = (MovieTexture)program.depthMovie.GetComponent<Renderer>().material.mainTexture;
        program.Type("play");
        Assert.Contains("clip b.mp4 playing, sound b.mp4 playing", program.Type("click b.mp4"));
        // Choosing b while playing carries on playing and stops the clip it replaced.
        Assert.False(first.isPlaying);
        program.Type("play");
        Assert.Contains("clip a.ogv paused, sound a.ogv paused", program.Type("click a.ogv"));
    }

    [Fact]
    public void PlayAndPausePictureAndSoundTogether()
    {
        Program program = Start("a.ogv");
        program.Type("click a.ogv");

        Assert.Contains("clip a.ogv playing, sound a.ogv playing", program.Type("play"));
        Assert.Contains("clip a.ogv paused, sound a.ogv paused", program.Type("play"));
    }

    [Fact]
    public void DraggingTurnsTheClipWithMomentumWithinTheLimitAndBack()
    {
        Program program = Start();
        program.Type("press 100 100");

        float first = Tilt(program.Type("drag 110 100"));
        float second = Tilt(program.Type("drag 120 100"));
        Assert.InRange(first, 0.1f, second - 0.1f);
        // Held still, the clip carries on and comes to rest as the momentum dies away.
        float rest = Tilt(program.Type("wait 60"));
        Assert.InRange(rest, second + 10, 40);
        // Once at rest, one more frame moves it by less than 0.05 degrees.
        Assert.InRange(Tilt(program.Type("")), rest - 0.05f, rest + 0.05f);
        // A tilt past the limit is pulled back on the next frame.
        float[] tilts = new[] { "drag 2000 100", "", "", "drag 0 100", "", "" }.Select(l => Tilt(program.Type(l))).ToArray();
        Assert.Contains(tilts, t => t > 45);
        // No two tilts in a row exceed 45, so any overshoot lasts a single frame.
        Assert.DoesNotContain(Enumerable.Range(1, tilts.Length - 1), i => tilts[i - 1] > 45 && tilts[i] > 45);
        program.Type("release");
        // After release, 200 frames bring the clip back within half a degree of where it began.
        Assert.True(Tilt(program.Type("wait 200")) < 0.5f);
    }

    [Fact]
    public void DraggingTurnsTheCameraUnlessPaused()
    {
        Program program = Start();
        program.Type("press 100 100");

        // A 100-pixel drag turns the camera 3 degrees; after pause, the 200-pixel drag leaves it
        // at 3, and the next 100-pixel drag takes it to 6.
        Assert.Contains("camera 3.00", program.Type("drag 200 100"));
        program.Type("release");
        program.Type("pause");
        program.Type("press 100 100");
        Assert.Contains("camera 3.00", program.Type("drag 300 100"));
        program.Type("release");
        program.Type("press 100 100");
        Assert.Contains("camera 6.00", program.Type("drag 200 100"));
    }

    [Fact]
    public void ClosingAndOpeningTheBrowser()
    {
        Program program = Start("a.ogv");

        string closed = program.Type("close");
        Assert.Contains("browser hidden", closed);
        // A hidden browser shows no buttons.
        Assert.Empty(Labels(closed));
        Assert.Equal(new[] { "a.ogv" }, Labels(program.Type("open")));
    }

    [Fact]
    public void QuitEndsTheStart()
    {
        StringWriter output = new StringWriter();
        // quit ends Main before "close" is read, so the browser is never reported hidden.
        Console.SetIn(new StringReader("quit\nclose\n"));
        Console.SetOut(output);

        Program.Main(new[] { folder });
        // The screen printed at start already shows GoUp enabled.
        Assert.Contains("go-up on", output.ToString());
        Assert.DoesNotContain("browser hidden", output.ToString());
    }
}
