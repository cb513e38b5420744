/*
 * Shared helpers that every fact imports statically. Boot resets StandIn, swaps in new game
 * singletons and points the save path at a folder, so Boot(Dir) restarts on the same saved files
 * while Boot() starts empty; LoggedIn and Battle build on it by clicking through the menus. Find
 * walks child names down from Root, and Shown, Text, Widget and Click all go through it. Root, Dir
 * and the singletons are static and shared, which is why the assembly turns off parallel test
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VirusGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirusGame.Tests
{
    /// <summary>Boots the game as the host does: a data folder, a reset engine, new singletons.</summary>
    public static class Game
    {
        public const string Content = "VirusMainPanel/PassPanel/Scroll View/Viewport/Content";
        public static GameObject Root;
        public static string Dir;

        public static UserInfo User => SimpleSingleton<VirusData>.Instance.User;
        public static VirusPlayingData Playing => SimpleSingleton<VirusPlayingData>.Instance;

        public static void Boot(string dir = null)
        {
            StandIn.Reset();
            SimpleSingleton<VirusData>.Instance = new VirusData();
            SimpleSingleton<VirusApp>.Instance = new VirusApp();
            SimpleSingleton<VirusPlayingData>.Instance = new VirusPlayingData();
            SimpleSingleton<VirusRobotManager>.Instance = new VirusRobotManager();
            // A null dir makes a new temporary folder; passing the previous Dir keeps its saved
            // files, which acts as a second start.
            Dir = dir ?? Directory.CreateTempSubdirectory("virus").FullName;
            Application.persistentDataPath = Dir;
            Root = new GameObject("VirusGame");
            Root.AddComponent<VirusStartGame>();
            StandIn.Step();
        }

        /// <summary>A fresh game, logged in, on the main panel.</summary>
        public static void LoggedIn()
        {
            Boot();
            Click("VirusLoginPanel/loginBtn");
            // The main panel shows on the 99th frame after the click's own frame, so 101 frames
            // land past it.
            Tick(101);
        }

        /// <summary>Logged in and in a battle of level n, entered from the level list.</summary>
        public static void Battle(int n = 1)
        {
            LoggedIn();
            Click("VirusMainPanel/PassBtn");
            Click(Content + "/LvItem(Clone)[" + n + "]");
        }

        public static void Tick(int frames)
        {
            for (int i = 0; i < frames; i++) StandIn.Step();
        }

        /// <summary>The object at the path below the root ("name[N]": the N-th of that name). Nothing is made.</summary>
        public static GameObject Find(string path)
        {
            Transform t = Root.transform;
            foreach (var part in path.Split('/'))
            {
                // A part such as LvItem(Clone)[2] means the second child of that name; a plain
                // part means the first.
                var m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
                int left = m.Success ? int.Parse(m.Groups[2].Value) : 1;
                Transform next = null;
                for (int i = 0; i < t.childCount && next == null; i++)
                {
                    // left only counts down on matching names, so differently named siblings in
                    // between don't shift N.
                    if (t.GetChild(i).name == (m.Success ? m.Groups[1].Value : part) && --left == 0) next = t.GetChild(i);
                }
                // Any missing part ends the walk with null, which Shown treats as hidden and Text
                // and Widget turn into an exception.
                if ((t = next) == null) return null;
            }
            return t.gameObject;
        }

        public static bool Shown(string path) => Find(path)?.activeInHierarchy == true;
        /// <summary>
        /// Single throws unless the object carries exactly one Text.
        /// </summary>
        public static string Text(string path) => Find(path).GetComponents<Text>().Single().text;
        public static T Widget<T>(string path) => Find(path).GetComponents<T>().Single();

        /// <summary>Clicks a shown button, then one frame runs.</summary>
        public static void Click(string path)
        {
            // Only visibility is asserted; onClick is invoked without looking at interactable, so
            // a disabled but shown button still runs its listeners.
            Assert.True(Shown(path), path + " is hidden");
            Widget<Button>(path).onClick.Invoke();
            StandIn.Step();
        }

        public static VirusBase Base(int index) => Playing.GetVirusBaseByIndex(index);

        /// <summary>Presses on the first base, drags over the others, releases on the last.</summary>
        public static void Drag(params Vector2[] points)
        {
            // The points are base local positions, as At gives them, and go to the panel's single
            // EventTrigger as pointer positions.
            var trigger = Find("VirusGamePanel(Clone)/VirusPanel").GetComponents<EventTrigger>().Single();
            trigger.OnPointerDown(new PointerEventData { position = points[0] });
            for (int p = 1; p < points.Length; p++)
            {
                for (int s = 1; s <= 40; s++)
                {
                    // Each segment is walked in 40 even steps with a frame each: from (0,0) to
                    // (40,80) the first step is (1,2), and a drag over three points takes 80
                    // frames.
                    var at = new Vector2(points[p - 1].x + (points[p].x - points[p - 1].x) * s / 40, points[p - 1].y + (points[p].y - points[p - 1].y) * s / 40);
                    StandIn.SetMouse(at, false);
                    trigger.OnDrag(new PointerEventData { position = at });
                    StandIn.Step();
                }
            }
            // The release happens at the last point with no frame after it.
            trigger.OnPointerUp(new PointerEventData { position = points[^1] });
        }

        public static Vector2 At(int index) => Base(index).transform.localPosition;
        public static string Read(string name) => File.ReadAllText(Path.Combine(Dir, "VirusInfo", name));
    }
}
