/*
 * Adds three helper scripts to a booted game's Tools object and checks what they produce after a
 * frame: changeLevel writes a pass file that the game's own loader reads back, TestLine puts a
 * point on a circle of radius 56 toward the mouse and stretches a line from there to it, and
 * circle lays copies of a model around a centre.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static VirusGame.Tests.Game;

namespace VirusGame.Tests
{
    public class EditorScriptTests
    {
        static Vector3 Position(string path) => Find(path).transform.position;

        [Fact]
        public void ChangeLevelWritesAPassFileThatThePassManagerReads()
        {
            Boot();
            Root.transform.Find("Tools").gameObject.AddComponent<changeLevel>();
            Tick(1);
            var pass = File.ReadAllText(Path.Combine(Dir, "newLevel", "pass.txt"));
            // The first record is 33 seconds with score 10909, which is 360000 divided by 33 as a
            // win scores.
            Assert.StartsWith("[{\"Level\":1,\"UseTime\":\"00:00:33\",\"MaxScore\":10909},", pass);
            // Copying it over PassLevelInfo.txt and booting on the same folder makes it the saved
            // passes, 205 of them, the last matching the first.
            File.Copy(Path.Combine(Dir, "newLevel", "pass.txt"), Path.Combine(Dir, "VirusInfo", "PassLevelInfo.txt"));
            Boot(Dir);
            var passes = SimpleSingleton<VirusData>.Instance.PassLevelDic;
            Assert.Equal(205, passes.Count);
            Assert.Equal(("00:00:33", 10909), (passes[205].UseTime, passes[205].MaxScore));
        }

        [Fact]
        public void TestLineStartsTheLineOnTheCircleTowardTheClick()
        {
            Boot();
            Root.transform.Find("Tools").gameObject.AddComponent<TestLine>();
            foreach (var (x, y, angle) in new[] { (100f, 0f, 0f), (0f, 100f, 90f), (-100f, 0f, 180f), (0f, -100f, 270f), (100f, 100f, 45f) })
            {
                var click = new Vector3(x, y, 0);
                StandIn.SetMouse(click, true);
                Tick(1);
                var edge = click * (56f / click.magnitude);
                Assert.InRange(Vector3.Distance(edge, Position("Tools/Image/circular/pointGetPos")), 0, 0.01f);
                Assert.InRange(Vector3.Distance(edge, Position("Tools/getPoint")), 0, 0.01f);
                // Adding 360 and taking the remainder compares angles in 0 to 360, so -90 and 270
                // match.
                Assert.Equal(angle, (Find("Tools/line").transform.localRotation.eulerAngles.z + 360) % 360, 1);
                // The line's width is the distance from the circle's edge to the click: 100 minus
                // 56 gives 44.
                Assert.Equal(click.magnitude - 56, Find("Tools/line").transform.sizeDelta.x, 1);
            }
            StandIn.SetMouse(new Vector3(10, 10, 0), true);
            Tick(1);
            // A click inside the circle still puts the point on its edge: toward (10,10) that is
            // 56 times cos 45°, about 39.6.
            Assert.Equal(39.6f, Position("Tools/getPoint").x, 1);
        }

        [Fact]
        public void CircleLaysCopiesOfTheModelAroundIt()
        {
            Boot();
            var model = Root.transform.Find("Tools/model").gameObject;
            var circle = Root.transform.Find("Tools").gameObject.AddComponent<circle>();
            (circle.circleModel, circle.changeAngle, circle.r) = (model, 90, 5);
            // With a 90 degree step one frame makes exactly four copies, one per quarter turn on
            // the radius-5 circle.
            Tick(1);
            var copies = StandIn.Roots.Where(go => go.name == "model(Clone)").Select(go => go.transform.position).ToList();
            Assert.Equal(4, copies.Count);
            Assert.All(new[] { (5f, 0f), (0f, 5f), (-5f, 0f), (0f, -5f) }, p => Assert.Contains(copies, c => Vector3.Distance(c, new Vector3(p.Item1, p.Item2, 0)) < 0.01f));
        }
    }
}
