/*
 * Replays a recorded collision session against a Newton physics world and reports progress on the
 * console. LoadLogfile parses the tab-separated file "positionOrientation.txt" into an ordered
 * list of LogEntry commands. Playback then walks that list once, creating box and convex-hull
 * bodies, moving them, running collision updates and checking the most recently moved body for
 * contacts. Init_Newton must run before StartNewtonTest, because every body, material and update
 * uses m_World. Go is a separate render loop that runs until the Ogre root reports failure or the
 * form's Disposed handler clears mRoot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CollisionDetection_by_Iterator.Properties;
using Mogre;
using MogreNewt;
using MogreNewt.CollisionPrimitives;
using ConvexHull = MogreNewt.CollisionPrimitives.ConvexHull;


namespace CollisionDetection_Newt2
{
    public partial class OgreForm : Form
    {

        /// <summary>
        /// Go keeps rendering while this is non-null, and OgreForm_Disposed sets it to null, so
        /// disposing the form ends the render loop.
        /// </summary>
        public Root mRoot;
        public RenderWindow mWindow;
        /// <summary>
        /// Created by Init_Newton and released by DestroyScene; every body built in Playback
        /// belongs to this world.
        /// </summary>
        private World m_World;

        /// <summary>
        /// Created in StartNewtonTest; boxes get material1 and convex hulls get material2.
        /// </summary>
        MaterialID material1, material2;        
        /// <summary>
        /// Used for every float parse, so the log's numbers are read with '.' as the decimal
        /// separator whatever the machine's locale.
        /// </summary>
        System.Globalization.CultureInfo en;

        /// <summary>
        /// Filled in file order by LoadLogfile and consumed in that same order by Playback.
        /// </summary>
        private List<LogEntry> logList;
        /// <summary>
        /// checkLastBody never appears in the log file itself; LoadLogfile adds one after each
        /// collisionUpdate.
        /// </summary>
        private enum Command
        {
            posOri,
            collisionUpdate,
            newBox,
            newHull,
            checkLastBody
        };
        /// <summary>
        /// Only the fields that belong to the entry's command are set; for example, a
        /// collisionUpdate entry carries no name, pose or geometry.
        /// </summary>
        private struct LogEntry
        {
            public Command command;
            public Vector3 pos;
            public Quaternion ori;
            public string obName;
            public Vector3 AABB;
            public List<Vector3> vertices;
        }

        public OgreForm()
        {
            InitializeComponent();
            // Replaces the client size set in InitializeComponent with an 800x600 outer window
            // size.
            this.Size = new System.Drawing.Size(800, 600);
            this.Disposed += new EventHandler(OgreForm_Disposed);
            this.Resize += this.OgreForm_Resize;
            en = new System.Globalization.CultureInfo("en-US");
        }


        private void OgreForm_Resize(object sender, EventArgs e)
        {
            // Tells the render window that its host changed size, so rendering keeps matching the
            // form.
            mWindow.WindowMovedOrResized();
        }

        private void OgreForm_Disposed(object sender, EventArgs e)
        {
            // The Debugger singleton is shut down and disposed before the root that it may depend
            // on is disposed.
            Debugger.Instance.DeInit();

            // dispose Ogre resources
            Debugger.Instance.Dispose();
            mRoot.Dispose();
            mRoot = null;
        }


        public void Go()
        {
            this.Show();
            // The loop ends when RenderOneFrame returns false or when an event handled during
            // DoEvents disposes the form and clears mRoot.
            while (mRoot != null)
            {
                if (!mRoot.RenderOneFrame())
                    break;
                Application.DoEvents();
            }
        }

        /// Destroys the scene.
        public void DestroyScene()
        {
            m_World.Dispose();
            m_World = null;
        }

        private void freezeCBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only recolours the info box, so the frozen state stays visible.
            if (freezeCBox.Checked == true)
                outBox.BackColor = Color.LightSkyBlue;
            else
                outBox.BackColor = System.Drawing.SystemColors.Window;
        }

        public void Init_Newton()
        {

            m_World = new World();
            // Sets the world bounds from the origin to 10000 x 1000 x 10000.
            m_World.SetWorldSize(new Vector3(0f,0f,0f),new Vector3(10000f,1000f,10000f));
        }


       
        public void StartNewtonTest()
        {
            // Widens the console to 120 columns and keeps 1000 lines of scrollback for the
            // progress characters Playback prints.
            Console.BufferHeight = 1000;
            Console.BufferWidth = 120;
            Console.WindowWidth = 120;


            material1 = new MaterialID(m_World);
            material2 = new MaterialID(m_World);
            
            MaterialPair materialPair = new MaterialPair(m_World, material1, material2);

            // If the log file is missing, logList stays empty and Playback does nothing.
            LoadLogfile();

            long startTicks = System.DateTime.Now.Ticks;
            Playback();
            long endTicks = System.DateTime.Now.Ticks;
            TimeSpan time = new TimeSpan(endTicks - startTicks);
            // Prints only the minutes and seconds parts of the span, so 125 seconds shows as
            // "2:05".
            Console.WriteLine(string.Format("\n\nDuration: {0}:{1:00}\n", time.Minutes, time.Seconds));

        }

        private void LoadLogfile()
        {

            // Relative path, so it resolves against the process's current working directory.
            string logFilePath = ("positionOrientation.txt");
            logList = new List<LogEntry>();

            System.IO.StreamReader file;
            string readLine;

            bool fileExists = System.IO.File.Exists(logFilePath);

            if (fileExists == false)
            {
                Console.Write("\nFile not found ...\n");
            }
            else
            {
                file = new System.IO.StreamReader(logFilePath);

                while (!file.EndOfStream)
                {
                    readLine = file.ReadLine();
                    // The first tab-separated field names the command and the remaining fields are
                    // its arguments.
                    string[] readSplit = Regex.Split(readLine, "\t");
                    // process Command
                    LogEntry logEntry = new LogEntry();

                    string command = readSplit[0];
                    switch (command)
                    {
                        case "Newton_SetPositionOrientation":
                            logEntry.command = Command.posOri;
                            // Fields 1-3 are the position and fields 4-7 go straight into the
                            // Quaternion constructor in that order; field 8 is the body's name.
                            logEntry.pos = new Vector3(System.Convert.ToSingle(readSplit[1], en), System.Convert.ToSingle(readSplit[2],en), System.Convert.ToSingle(readSplit[3],en));
                            logEntry.ori = new Quaternion(System.Convert.ToSingle(readSplit[4],en), System.Convert.ToSingle(readSplit[5],en), System.Convert.ToSingle(readSplit[6],en), System.Convert.ToSingle(readSplit[7],en));
                            logEntry.obName = readSplit[8];
                            logList.Add(logEntry);
                            break;
                        case "Newton_WorldCollisionUpdate":
                            logEntry.command = Command.collisionUpdate;
                            logList.Add(logEntry);
                            // LogEntry is a struct, so the Add above stored a copy; changing the
                            // command here does not alter the collisionUpdate entry already in the
                            // list.
                            logEntry.command = Command.checkLastBody;
                            logList.Add(logEntry);
                            break;
                        case "Newton_NewObject_AABB":
                            logEntry.command = Command.newBox;
                            logEntry.obName = readSplit[1];
                            // Fields 2-3-4 are the three box dimensions passed to the Box
                            // primitive.
                            logEntry.AABB = new Vector3(System.Convert.ToSingle(readSplit[2],en), System.Convert.ToSingle(readSplit[3],en), System.Convert.ToSingle(readSplit[4],en));
                            logList.Add(logEntry);

                            break;
                        case "Newton_NewObject_Vertices":
                            logEntry.command = Command.newHull;
                            logEntry.obName = readSplit[1];
                            logEntry.vertices = new List<Vector3>();
                            // Vertices are separated by "__" and coordinates by ";", so
                            // "1;2;3__4;5;6" yields (1,2,3) and (4,5,6).
                            string[] readVertices = Regex.Split(readSplit[2] ,"__");
                            foreach (string readCoordinates in readVertices)
                            {
	                            string[] readCoordinates2 = Regex.Split(readCoordinates ,";");
	                            Vector3 vec3 = new Vector3(System.Convert.ToSingle(readCoordinates2[0],en), System.Convert.ToSingle(readCoordinates2[1],en), System.Convert.ToSingle(readCoordinates2[2],en));
	                            logEntry.vertices.Add(vec3);
                            }
                            logList.Add(logEntry);
                            break;
                        default:
                            // A blank line splits into a single empty field, so it is skipped
                            // quietly instead of being reported.
                            if(command != "")
                                Console.WriteLine("Unknown command in logfile:  "+command);
                            break;
                    }
                }
                file.Close();
            }
        }
        private void Playback()
        {
            // Name of the last body successfully moved; checkLastBody entries test this body.
            string obName = "";
            Dictionary<string, Body> referenceDict = new Dictionary<string, Body>();
            // Counts the '.' and 'U' marks; starting at 1 means the first line break comes after
            // 69 marks.
            int newLineCount = 1;

            foreach (LogEntry action in logList)
            {
                switch (action.command)
                {
                    case Command.collisionUpdate:
                        // The lowercase 'u' is printed before the update and overwritten with 'U'
                        // afterwards, so a stuck update stays visible as 'u'.
                        Console.Write("u");
                        try
                        {
                            m_World.CollisionUpdate();
                        }
                        catch (System.AccessViolationException)
                        {
                            Console.WriteLine("\n\nAccessViolationException at NewtonWorldCollisionUpdate() "
                                + "\nAborted - press Enter to quit...");
                            // Waits for Enter, and playback then continues with the next entry.
                            Console.ReadLine();
                        }
                        if(Console.CursorLeft > 0)
                            Console.CursorLeft -= 1;
                        Console.Write("U");
                        newLineCount++;
                        break;

                    case Command.posOri:
                        // set position & orientation of a rigid body, referenced by OgreName
                        if (referenceDict.ContainsKey(action.obName))
                        {
	                        referenceDict[action.obName].SetPositionOrientation(action.pos, action.ori);
	                        obName = action.obName;
	                        Console.Write(".");
	                        newLineCount++;
                            
                        }
                        else
	                        Console.Write("x");
                        break;
                        
                    case Command.checkLastBody:
                        // Prints 'c', then overwrites it with 'C' when the body has at least one
                        // contact.
                        if (referenceDict.ContainsKey(obName))
                        {
                            Console.Write("c");
                            if (CheckForCollision(referenceDict[obName]))
	                        {
		                        if(Console.CursorLeft > 0)
		                            Console.CursorLeft -= 1;
		                        Console.Write("C");
	                        }
                        }
                        break;

                    case Command.newBox:
                        Body newtonBox;
                        // creation Box
                                                    
                        Box box1 = new Box(m_World,action.AABB,new Quaternion(0f, Vector3.UNIT_Y));

                        newtonBox = new Body(m_World, box1);
                        box1.Dispose();
                        
                        // Gives the body a non-zero mass and a unit inertia.
                        newtonBox.SetMassMatrix(1f, new Vector3(1f,1f,1f));
                        newtonBox.MaterialGroupID = material1;
                        
                        newtonBox.SetPositionOrientation(new Mogre.Vector3(0,0,0),new Quaternion(0f,Vector3.UNIT_Y));
                        
                        // Dictionary.Add throws if the log creates two objects with the same name.
                        referenceDict.Add(action.obName, newtonBox);
                        Console.WriteLine("Added box:  "+action.obName);
                        break;
                        
                    case Command.newHull:                                             
                        // The hull is built from every vertex parsed for this entry.
                        ConvexHull hull1 = new ConvexHull(m_World, action.vertices.ToArray(), new Quaternion(0f, Vector3.UNIT_Y), 0.01f);
                        
                        Body newtonHull = new Body(m_World, hull1);
                        hull1.Dispose();
                        
                        newtonHull.SetMassMatrix(1f, new Vector3(1f,1f,1f));
                        newtonHull.MaterialGroupID = material2;
                        
                        newtonHull.SetPositionOrientation(new Mogre.Vector3(0,0,0),new Quaternion(0f,Vector3.UNIT_Y));
                        
                        referenceDict.Add(action.obName, newtonHull);
                        Console.WriteLine("Added convexHull:  "+action.obName);
                        break;
                        
                    default:
                        throw new Exception("Unknown command: " + action.command.ToString());
                };
                // Adds a line break each time the mark count reaches a multiple of 70, then bumps
                // the count so the same value cannot trigger twice.
                if (newLineCount % 70 == 0)
                {
                    Console.WriteLine();
                    newLineCount++;
                }
                
            } // Schleife

        }

        /// <summary>
        /// Returns true when the body has at least one contact joint from the latest
        /// CollisionUpdate, and false when it has none.
        /// </summary>
        private bool CheckForCollision(Body body)
        {

	        Body testBody;
	
	        bool isCollision = false;
	        foreach (ContactJoint joint in body.ContactJoints)
	        {
		        // if our body is Body0 then get body1, otherwise get body0
		        if (joint.Body0 == body)
			        testBody = joint.Body1;
		        else
			        testBody = joint.Body0;
		        isCollision = true;
        		
	        }
	
	        return isCollision;
        }


    }
}
