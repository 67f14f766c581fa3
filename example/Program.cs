using System;
using System.Globalization;
using System.Linq;
using TapFramework.Api;
using TapFramework.Utils.Physics;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LaserMaster.Example
{
    /// <summary>
    /// The start: `PACK LEVEL` chooses a level (none: a generated one), then commands on standard
    /// input play it: tap ID, hints on, hints off, quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            if (args.Length == 2 && int.TryParse(args[0], out int pack) && int.TryParse(args[1], out int level))
            {
                TApi.currentLevel = new TapFramework.Utils.Structures.Tuple<int, int>(pack, level);
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: LaserMaster.Example [PACK LEVEL]");
                return 2;
            }

            SceneBuilder.Build();
            SceneBuilder.RunUntilSettled();
            PrintBoard();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                if (!Command(words))
                {
                    continue;
                }
                SceneBuilder.RunUntilSettled();
                PrintBoard();
            }
            return 0;
        }

        private static bool Command(string[] words)
        {
            Console.WriteLine("> " + string.Join(" ", words));
            if (words.Length == 2 && words[0] == "tap" && int.TryParse(words[1], out int id))
            {
                var levelView = UnityEngine.Object.FindObjectOfType<LevelView>();
                if (levelView == null || !levelView.tiles.TryGetValue(id, out var tile))
                {
                    Console.WriteLine("There is no tile " + id + ".");
                    return false;
                }
                tile.GetComponent<Collider2DCallbacksHandler>().OnPointerDown(new PointerEventData());
                return true;
            }
            if (words.Length == 2 && words[0] == "hints" && (words[1] == "on" || words[1] == "off"))
            {
                var hints = words[1] == "on" ? TApi.HintsActivated : TApi.HintsDeactivated;
                if (hints != null)
                {
                    hints();
                }
                return true;
            }
            Console.WriteLine("Unknown command. Commands: tap ID, hints on, hints off, quit.");
            return false;
        }

        /// <summary>
        /// Each tile (id, view class, position, the angle its graphics show, energized, hint),
        /// then the lit lasers.
        /// </summary>
        public static void PrintBoard()
        {
            var levelView = UnityEngine.Object.FindObjectOfType<LevelView>();
            if (levelView == null)
            {
                Console.WriteLine("No level.");
                return;
            }
            foreach (var tile in levelView.tiles.OrderBy(t => t.Key).Select(t => t.Value))
            {
                var graphics = SceneBuilder.Get<Transform>(tile, "rotatableGraphicsTransform");
                Vector3 position = tile.transform.position;
                Console.WriteLine(string.Format("tile {0,2} {1,-19} at ({2,5:F2}, {3,5:F2})  angle {4,3}  {5}{6}", tile.id, tile.GetType().Name,
                    position.x, position.y, Math.Round(graphics.rotation.eulerAngles.z) % 360, tile.energized ? "energized" : "dark", tile.hintTarget ? "  HINT" : ""));
            }
            var pool = ConnectionViewPool.Instance;
            var lasers = SceneBuilder.Get<System.Collections.Generic.List<ConnectionView>>(pool, "connectionViews")
                .Where(laser => laser.active).OrderBy(laser => laser.tileID).ToList();
            Console.WriteLine(lasers.Count == 0 ? "lasers: none" : "lasers: " + string.Join(", ", lasers.Select(laser => "tile " + laser.tileID + " " + laser.direction.ToDirection())));
        }
    }
}
