using System;
using System.Collections.Generic;
using System.Text;
using Mogre;
using System.Xml;
using MOIS;
using System.Windows.Forms;

namespace IxmeRen
{
    /// <summary>
    /// Contains various debug data for editing and real-time changing of variables, while in debug mode
    /// </summary>
    public class DebugData
    {
        #region Nested types

        /// <summary>
        /// Delegate that is used when a value has been changed
        /// </summary>
        /// <param name="name">The name of the value that changed</param>
        /// <param name="value">The new value</param>
        public delegate void ValueChangedHandler( string name, float value );

        /// <summary>
        /// Contains debug value info for real-time editing of debug data - while in debug mode
        /// </summary>
        [Serializable]
        public class DebugValueInfo
        {
            public string Name;
            public KeyCode Key;
            public float Increment;
            public float Value;
            public float Min;
            public float Max;

            /// <summary>
            /// Creates a new debug value
            /// </summary>
            /// <param name="name">The name of the value</param>
            /// <param name="key">The key to assign to this value</param>
            /// <param name="increment">Amount to increment/decrement per second</param>
            /// <param name="value">The current value</param>
            /// <param name="min">The minimum value</param>
            /// <param name="max">The maximum value</param>
            public DebugValueInfo( string name, KeyCode key, float increment, float value, float min, float max )
            {
                Name = name;
                Key = key;
                Increment = increment;
                Value = value;
                Min = min;
                Max = max;
            }
        }

        #endregion Nested types

        #region Member variables

        /// <summary>
        /// Event for value changes
        /// </summary>
        public event ValueChangedHandler ValueChanged;

        private Controls controls;
        private EngineGameState gameState;
        private Dictionary<string, DebugValueInfo> values;
        private Dictionary<string, string> infos;
        private TextAreaOverlayElement overlay;
        private bool showing;

        #endregion Member variables

        #region Properties

        public Dictionary<string, DebugValueInfo> Values
        {
            get { return values; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Instantiates a new debug data for the specified game state
        /// </summary>
        /// <param name="gameState"></param>
        public DebugData( EngineGameState gameState )
        {
            // Only full debug mode sets up fields. In any other state the overlay, dictionaries
            // and controls stay null, and methods that pass the None check will then fail on them.
            if ( CEDebug.DebugState  != CEDebug.DebugStates.All )
                return;
            
            this.gameState = gameState;

            // Expects an overlay element with this name to exist already.
            overlay = (TextAreaOverlayElement)OverlayManager.Singleton.GetOverlayElement( "TextAreaDebug" );

            values = new Dictionary<string, DebugValueInfo>();
            infos = new Dictionary<string, string>();
            
            controls = gameState.controls;
			overlay.Hide();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Adds a new debug value
        /// </summary>
        /// <param name="name">The name of the value</param>
        /// <param name="key">The key to assign this value to</param>
        /// <param name="increment">The amount of change per second</param>
        /// <param name="value">The default value</param>
        public void AddDebugValue( string name, KeyCode key, float increment, float value )
        {
            // No real bounds: it clamps to the full float range.
            AddDebugValue( name, key, increment, value, float.MinValue, float.MaxValue );
        }

        /// <summary>
        /// Adds a new debug value
        /// </summary>
        /// <param name="name">The name of the value</param>
        /// <param name="key">The key to assign this value to</param>
        /// <param name="increment">The amount of change per second</param>
        /// <param name="value">The default value</param>
        /// <param name="min">The minimum value</param>
        /// <param name="max">The maximum value</param>
        public void AddDebugValue( string name, KeyCode key, float increment, float value, float min, float max )
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;

            // Dictionary.Add throws on a duplicate name, so each value can be added only once.
            values.Add( name, new DebugValueInfo( name, key, increment, value, min, max ) );

            
                // The value name is also the control name, and Update looks the key up by this
                // name.
                controls.Add( name, key );
        }

        /// <summary>
        /// Sets an informational value on the debug overlay
        /// </summary>
        /// <param name="key">Key name for info</param>
        /// <param name="value">Value to display</param>
        public void SetInfo( string key, object value )
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
			
            // A null value throws here. Each entry is ended with a newline so that entries stack
            // line by line.
            string tempValue = value.ToString();
            if ( !tempValue.EndsWith( "\n" ) )
            {
				tempValue += "\n";
            }
            // Setting the same key again overwrites it, so each key shows one line.
            infos[ key ] = tempValue;
        }

        /// <summary>
        /// Shows the debug overlay
        /// </summary>
        public void Show()
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
            showing = true;
            overlay.Show();
        }

        /// <summary>
        /// Hides the debug overlay
        /// </summary>
        public void Hide()
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
            showing = false;
            overlay.Hide();
        }

        /// <summary>
        /// Toggles between the overlay being visible or hidden
        /// </summary>
        public void Toggle()
        {
            // Tracks only what Show and Hide set, not the overlay's own state.
            if ( showing )
                Hide();
            else
                Show();
        }

        /// <summary>
        /// Called each frame. Holding the key raises the value by Increment per second; holding
        /// Shift lowers it. Example: an increment of 2 over 0.5 seconds changes it by 1.
        /// </summary>
        public void Update( float elapsedTime )
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
            
            string infoText = "";

            foreach ( DebugValueInfo info in values.Values )
            {
                KeyControl control = controls.GetKeyControl( info.Name );

                if ( control != null )
                {
                    if ( control.Down )
                    {
                        // Check if shift is down - otherwise, assume the key has been pressed
                        if ( controls.IsShiftDown )
                        {
                            // Each direction clamps only against its own bound, so a start value
                            // outside the range is kept until it is moved toward that bound.
                            info.Value -= info.Increment * elapsedTime;
                            if ( info.Value < info.Min )
                                info.Value = info.Min;
                        }
                        else
                        {
                            info.Value += info.Increment * elapsedTime;
                            if ( info.Value > info.Max )
                                info.Value = info.Max;
                        }

                        // raise event handler
                        if ( ValueChanged != null )
                            ValueChanged( info.Name, info.Value );
                    }
                }
                // Strips the KeyCode prefix, so the label shows just the key name.
                infoText += "[" + info.Key.ToString().Replace( "KC_", "" ) + "] " + info.Name + ": " + info.Value + "\n";
            }

            // add a space for our display of infos (separate)
            infoText += "\n";

            foreach ( KeyValuePair<string, string> info in infos )
            {
                infoText += info.Key + ": " + info.Value;
            }

            overlay.Caption = infoText;
        }

        /// <summary>
        /// Loads debug value information
        /// </summary>
        public void Load()
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
            XmlDocument doc = new XmlDocument();
            // No resolver, so external entities and DTDs are not fetched.
            doc.XmlResolver = null;

            try
            {
                doc.Load("debugvals.xml");

                XmlNodeList nodes = doc.SelectNodes("DebugValues/DebugValue");
                foreach (XmlNode node in nodes)
                {
                    string name = node["Name"].InnerText;
                    // float.Parse follows the current culture, and Save writes with the same
                    // culture, so the file stays readable only under matching locale settings.
                    float value = float.Parse(node["Value"].InnerText);
                    // Names in the file that are not registered are ignored, so values must be
                    // added before Load.
                    if (values.ContainsKey(name))
                    {
                        values[name].Value = value;

                        // raise event handler
                        if (ValueChanged != null)
                            ValueChanged(name, value);
                    }
                }
                // Zero elapsed time only rebuilds the overlay text without changing values.
                Update(0);
            }
            catch ( System.Runtime.InteropServices.SEHException)
            {
                if ( OgreException.IsThrown )
                {
                    CEDebug.WriteLine( OgreException.LastException.FullDescription );
                    switch ( OgreException.LastException.Number )
                    {
                        case OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM:
                            CEDebug.WriteLine("Duplicate object name: " + OgreException.LastException.Description);
                            MessageBox.Show("Duplicate object name: " + OgreException.LastException.Description, "An exception has occured!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        default:
                            CEDebug.WriteLine(OgreException.LastException.FullDescription);
                            MessageBox.Show(OgreException.LastException.FullDescription, "An exception has occured!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                }
                else
                {
                    throw;
                }
            }
            catch ( Exception e )
            {
                CEDebug.WriteLine( "Error loading XML document (debugvals.xml): " + e );
            }
        }

        /// <summary>
        /// Saves the DebugData information
        /// </summary>
        public void Save()
        {
            if (CEDebug.DebugState == CEDebug.DebugStates.None)
                return;
            try
            {
                // With no values, no file is written, so an existing file stays as it is.
                if ( values.Count > 0 )
                {
                    // Encoding.Default is the system ANSI code page, so names outside it may not
                    // round-trip.
                    XmlTextWriter writer = new XmlTextWriter( "debugvals.xml", System.Text.Encoding.Default );
                    writer.Formatting = Formatting.Indented;

                    // start the doc
                    writer.WriteStartDocument();
                    writer.WriteStartElement( "DebugValues" );

                    foreach ( DebugValueInfo info in values.Values )
                    {
                        writer.WriteStartElement( "DebugValue" );
                        writer.WriteElementString( "Name", info.Name );
                        writer.WriteElementString( "Value", info.Value.ToString() );
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();

                    writer.Flush();
                    writer.Close();
                }
            }
            catch ( Exception e )
            {
                CEDebug.WriteLine( "Error saving XML document: " + e );
                MessageBox.Show( "Error saving XML document: " + e );
            }
        }

        #endregion Methods
    }
}
