/*
 * Loads tile placements from a text file, four lines per tile: a name, a position "x y z", an
 * orientation as four numbers in Mogre Quaternion constructor order (w x y z), and a scale "x y
 * z". TileIndex then walks this list cyclically through a current index. Any read or parse error
 * is logged and stops loading, keeping the tiles already read.
 */
using System;
using Mogre;

namespace Motoclash
{
    /// <summary>
    /// An immutable record of one tile's name and placement.
    /// </summary>
    class TileData
    {
        protected string mName;
        protected Vector3 mPosition;
        protected Quaternion mOrientation;
        protected Vector3 mScale;

        public TileData(string name, Vector3 position, Quaternion orientation, Vector3 scale)
        {
            mName = name;
            mPosition = position;
            mOrientation = orientation;
            mScale = scale;
        }

        public string Name
        {
            get { return mName; }
        }

        public Vector3 Position
        {
            get { return mPosition; }
        }

        public Quaternion Orientation
        {
            get { return mOrientation; }
        }

        public Vector3 Scale
        {
            get { return mScale; }
        }
    }

    class TileIndex
    {
        protected int mCurrentTile = 0;
        protected System.Collections.ArrayList mTileList = new System.Collections.ArrayList();

        /// <summary>
        /// Fields are split on single spaces, so doubled spaces yield empty parts that
        /// Convert.ToSingle rejects; numbers use the current culture's format. A file ending
        /// mid-record makes ReadLine return null, and the resulting exception ends loading.
        /// </summary>
        public TileIndex(string filename)
        {
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(filename);
                while (sr.EndOfStream == false)
                {
                    string name, tempPos, tempOri, tempVol;
                    Vector3 pos, vol;
                    Quaternion ori;

                    name = sr.ReadLine();
                    tempPos = sr.ReadLine();
                    tempOri = sr.ReadLine();
                    tempVol = sr.ReadLine();

                    char[] array = new char[1];
                    array[0] = ' ';
                    string[] parts = tempPos.Split(array);
                    string[] parts2 = tempOri.Split(array);
                    string[] parts3 = tempVol.Split(array);

                    pos = new Vector3(Convert.ToSingle(parts[0]), Convert.ToSingle(parts[1]), Convert.ToSingle(parts[2]));
                    ori = new Quaternion(Convert.ToSingle(parts2[0]), Convert.ToSingle(parts2[1]), Convert.ToSingle(parts2[2]), Convert.ToSingle(parts2[3]));
                    vol = new Vector3(Convert.ToSingle(parts3[0]), Convert.ToSingle(parts3[1]), Convert.ToSingle(parts3[2]));
                    TileData td = new TileData(name, pos, ori, vol);
                    mTileList.Add(td);
                }
                sr.Close();

            }
            catch (Exception e)
            {
                LogManager.Singleton.LogMessage(e.Message);
            }
        }


        /// <summary>
        /// Wraps to the first tile after the last; with 3 tiles, index 2 moves to 0. An empty list
        /// still throws when indexed.
        /// </summary>
        public TileData NextTile()
        {
            ++mCurrentTile;
            if (mCurrentTile >= mTileList.Count)
            {
                mCurrentTile = 0;
            }
            return (TileData)mTileList[mCurrentTile];
        }

        /// <summary>
        /// Wraps from the first tile to the last, Count - 1.
        /// </summary>
        public TileData PreviousTile()
        {
            if (mCurrentTile == 0)
            {
                mCurrentTile = mTileList.Count - 1;
            }
            else
            {
                --mCurrentTile;
            }
            return (TileData)mTileList[mCurrentTile];
        }

        /// <summary>
        /// Starts at index 0 and moves only through NextTile and PreviousTile.
        /// </summary>
        public TileData CurrentTile()
        {
            return (TileData)mTileList[mCurrentTile];
        }

        public void SetCurrentTile(string name)
        {
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside the list.
        /// </summary>
        public TileData GetTile(int index)
        {
            if (index < 0 || index >= mTileList.Count)
                return null;
            return (TileData)mTileList[index];
        }


    }
}
