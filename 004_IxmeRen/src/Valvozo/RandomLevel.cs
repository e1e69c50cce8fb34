/*
 * Builds a maze of walls from the text file hellalevel.txt in the General resource group. The
 * first CRLF-separated line holds a size that sets where the grid starts on z. Every later line is
 * a row of cells 10 units apart, where '.' marks a wall. Each wall cell checks its four neighbours
 * and places boxes reaching toward the connected ones, so adjacent cells join into continuous
 * walls, and a cell with no neighbours gets a lone post.
 */
using System;
using System.IO;
using Mogre;
using IxmeRen;

namespace Valvozo
{
    public class RandomLevel
    {
        public static void ReadFile(EngineGameState gameState)
        {
            // Every wall box gets this as its Y size.
            int height = 10;
            
            string path = Functions.GetResourcePath("General", "hellalevel.txt");
            
            StreamReader sr = new StreamReader(path);
            
            string line;
            int counter = 0;

            string contents = sr.ReadToEnd();
            // Rows are split only on CRLF; with bare LF endings the whole grid would arrive as one
            // row.
            string[] splits = contents.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            
            // int.Parse throws if the first line is not an integer.
            int size = int.Parse(splits[0]);

            // Integer arithmetic; e.g. size 16 gives a start of (-80,0,-80), so row 1 lands at z
            // -70.
            Vector3 pos = new Vector3(-size * 10 / 2, 0, -size * 10 / 2);

            for (int i = 1; i < splits.Length; i++)
            {
                line = splits[i];
                pos.z += 10;
                // x resets to -80 whatever the size, so column j sits at x = -70 + 10j.
                pos.x = -80;

                for (int j = 0; j < line.Length; j++)
                {
                    char c = line[j];
                    pos.x += 10;

                    Vector3 vec = pos;
                    Vector3 size2 = new Vector3(2, height, 2);

                    if (c == '.')
                    {
                        // Check the up, down, left, and right of this wall!
                        bool left = false, right = false, up = false, down = false;

                        // The up check indexes the row above at column j, so every row must be
                        // at least as long as the row below it.
                        if (i != 1 && splits[i - 1][j] == '.')
                        {
                            up = true;
                        }

                        if (i != splits.Length - 1 && j < splits[i + 1].Length && splits[i + 1][j] == '.')
                        {
                            down = true;
                        }

                        if (j != 0 && line[j - 1] == '.')
                        {
                            left = true;
                        }

                        if (j != line.Length - 1 && line[j + 1] == '.')
                        {
                            right = true;
                        }

                        // An isolated wall cell becomes a single 2 by 2 post.
                        if (!left && !right && !up && !down)
                        {
                            // counter gives every wall a unique name, Wall_0, Wall_1 and so on, in
                            // creation order.
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }

                        vec = pos;
                        size2 = new Vector3(2, height, 2);

                        // Horizontal arm: with only a left neighbour the box is widened to 6 and
                        // shifted 2 toward it, with only a right neighbour it shifts 2 the other
                        // way, and with both it spans the full 10 so neighbouring boxes meet.
                        if (left && !right)
                        {
                            // It's to the right of the wall
                            vec.x -= 2;
                            size2.x = 6;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }
                        else if (right && !left)
                        {
                            // Offset to the left a little
                            vec.x += 2;
                            size2.x = 6;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }
                        else if (left && right)
                        {
                            // This is great, wall is horizontal! :)
                            size2.x = 10;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }

                        vec = pos;
                        size2 = new Vector3(2, height, 2);

                        // The vertical arm repeats this along z independently, so a cell with
                        // neighbours on both axes gets two crossing boxes that form a corner or
                        // junction.
                        if (up && !down)
                        {
                            vec.z -= 2;
                            size2.z = 6;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }
                        else if (down && !up)
                        {
                            vec.z += 2;
                            size2.z = 6;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }
                        else if (up && down)
                        {
                            size2.z = 10;
                            new CreationObject(gameState, "Wall_" + counter++, "box.mesh",
                            "Examples/Rocky", vec, Quaternion.IDENTITY, size2, 0);
                        }
                    }
                }
            }
        }
    }
}
