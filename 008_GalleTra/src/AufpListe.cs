/*
 * Keeps an in-memory, three-level list of models, their points and each point's positions, and
 * saves and loads it as files in the project directory. The levels live in parallel 1-based
 * arrays: AModel_Array[model], APkt_Array[model, point] and APktPos_Array[model, point, position].
 * The second and third dimensions are sized to the largest count over all models or points. A
 * current model, point and position (index plus object) is shared by every method, and most
 * methods read and write through it. Loading must run models, then points, then positions, because
 * each step sizes its arrays from counts the previous step filled in.
 */
using System;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace GalleTra
{
	[StandardModule]
	public sealed class AufpListe
	{
		/// <summary>
		/// One model record; m_name is set to the constructor's text here and is copied into each
		/// model created by new_AModel.
		/// </summary>
		public class APktModel_Class
		{

			[VBFixedString(20)]
			public string m_name;

			/// <summary>
			/// Number of points this model uses in its row of APkt_Array; the save and load loops
			/// use it to know how many point records belong to the model.
			/// </summary>
			public int m_AnzAPkte;
			public APktModel_Class()
			{
				m_name = "m_name";
			}
		} // APktModel_Class

		/// <summary>
		/// Slot 0 is never filled by the load or save loops, so valid models are 1..AnzAModelle and
		/// the array length is AnzAModelle + 1.
		/// </summary>
		public static AufpListe.APktModel_Class[] AModel_Array;
		public static AufpListe.APktModel_Class[] APktModel_tmpArray;
		/// <summary>
		/// Index of the current model; akt_AModel is expected to be the same object as
		/// AModel_Array[akt_AModel_ind], and several methods write it back there.
		/// </summary>
		public static int akt_AModel_ind;
		public static AufpListe.APktModel_Class akt_AModel = new APktModel_Class();
		/// <summary>
		/// Number of models, which also fixes the first dimension (AnzAModelle + 1) of all three
		/// arrays.
		/// </summary>
		public static int AnzAModelle;
		private const int f_amo_size = 24;
		// ---------------------------------------------
		public class APkt_typ
		{

			[VBFixedString(20)]
			public string Bezeichnung;

			/// <summary>
			/// Used by new_APos_item as a row index, plus 1, into GewListe.aktgrw.g_n to get a new
			/// position's default m_t; first points start with 1.
			/// </summary>
			public int GrenzWert;
			public float a_a1;
			public float a_a2;
			public float a_a3;
			public float a_a4;
			public float a_a5;

			[VBFixedString(30)]
			public string a_s1;
			public int a_l1;
			public int a_l2;
			/// <summary>
			/// Number of positions this point uses in its row of APktPos_Array; the save, load and
			/// delete loops run to it.
			/// </summary>
			public int a_AnzPos;
			public APkt_typ()
			{
				Bezeichnung = "a_name";
				a_s1 = "a_s1";
			}
		} // APkt_typ

		/// <summary>
		/// Indexed [model, point] from 1; every model row has the same width AnzAPkte + 1, so
		/// models with fewer points leave their trailing slots unused.
		/// </summary>
		public static AufpListe.APkt_typ[,] APkt_Array;

		public static AufpListe.APkt_typ[,] APkt_tmpArray;
		public static int akt_APkt_ind;
		public static AufpListe.APkt_typ akt_APkt = new APkt_typ();
		/// <summary>
		/// Largest point count over all models, not the current model's count; it is the width of
		/// APkt_Array's second dimension and APktPos_Array's second dimension.
		/// </summary>
		public static int AnzAPkte;
		private const int f_auf_size = 86;
		// ---------------------------------------------
		public class APos_Typ
		{

			[VBFixedString(40)]
			public string m_pos;
			public float m_x;
			public float m_y;
			public float m_z;
			/// <summary>
			/// New positions take this from the table row chosen by the point's GrenzWert;
			/// del_APosition resets it to 0 instead.
			/// </summary>
			public float m_t;
			public float m_uSvh;
			public float m_mSva;
			public float m_a3;
			public float m_a4;
			public float m_a5;

			[VBFixedString(30)]
			public string m_s1;
			public int m_l1;
			public int m_l2;
			public APos_Typ()
			{
				m_pos = "m_pos";
				m_s1 = "m_s1";
			}
		} // APos_Typ

		/// <summary>
		/// Indexed [model, point, position] from 1, with dimensions AnzAModelle + 1, AnzAPkte + 1
		/// and AnzAPos + 1.
		/// </summary>
		public static AufpListe.APos_Typ[,,] APktPos_Array;

		public static AufpListe.APos_Typ[,,] APktPos_tmpArray;
		public static int aktAPos_ind;
		public static AufpListe.APos_Typ aktAPos = new APos_Typ();
		/// <summary>
		/// Largest position count over all points of all models, used as the third dimension width.
		/// </summary>
		public static int AnzAPos;
		/// <summary>
		/// rdimAMod and rdimAPkt are set to 1 when a model or point count has just grown but the
		/// matching array has not, so the next growth routine copies only the old extent;
		/// new_APkt_item and new_APos_item clear them after use.
		/// </summary>
		public static int rdimAMod;
		public static int rdimAPkt;
		public static int aktaufrow;
		private const int f_apo_size = 114;
		/// <summary>
		/// A single shared serializer; each save or load opens it, runs its loop and closes it, so
		/// these calls cannot overlap.
		/// </summary>
		private static ObjectSerializer FIO = new ObjectSerializer();
		/// <summary>
		/// Resets the model count and leaves AModel_Array with the single unused slot 0, ready for
		/// new_AModel or einlesen_AModelle to append.
		/// </summary>
		public static void init_APktModel_Array()
		{
			rdimAMod = 0;
			rdimAPkt = 0;
			AnzAModelle = 0;
			AufpListe.akt_AModel_ind = 0;
			// Utils.CopyArray copies the existing elements into the new array, like ReDim
			// Preserve, so a null or longer array is cut to length 1.
			AModel_Array = (AufpListe.APktModel_Class[])Utils.CopyArray((Array)AModel_Array, new AufpListe.APktModel_Class[1]);
		} // init_APktModel_Array
		/// <summary>
		/// Drops all models; the point and position arrays are left as they are.
		/// </summary>
		public static void kill_AModelFeld()
		{
			AModel_Array = null;
			AnzAModelle = 0;
		} // kill_AModelFeld
		/// <summary>
		/// Appends a model at index AnzAModelle + 1 with one point and one position, and makes it
		/// current. The point and position arrays must already exist, for example through the init
		/// methods. Trace from the init state: AnzAModelle goes from 0 to 1, AModel_Array gets
		/// length 2, new_APkt_item raises AnzAPkte to 1 and builds a [2,2] point array, and
		/// new_APos_item builds [2,2,2] for positions.
		/// </summary>
		public static void new_AModel()
		{
			// The new model takes only the current model's name; its point count starts at 0 so
			// new_APkt_item makes it point 1.
			AufpListe.akt_AModel = new AufpListe.APktModel_Class { m_name = AufpListe.akt_AModel.m_name };
			AufpListe.akt_AModel.m_AnzAPkte = 0;
			checked
			{
				AufpListe.AnzAModelle++;
				AufpListe.AModel_Array = (AufpListe.APktModel_Class[])Utils.CopyArray((Array)AufpListe.AModel_Array, new AufpListe.APktModel_Class[AufpListe.AnzAModelle + 1]);
				AufpListe.AModel_Array[AufpListe.AnzAModelle] = AufpListe.akt_AModel;
				AufpListe.akt_AModel_ind = AufpListe.AnzAModelle;
				// Tells new_APkt_item that APkt_Array has one model row fewer than AnzAModelle +
				// 1, so it copies only the old rows.
				AufpListe.rdimAMod = 1;
				AufpListe.new_APkt_item();
				// Overwrites the name given by new_APkt_item on the model's first point.
				AufpListe.akt_APkt.Bezeichnung = "Neues Modell";
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
				// new_APkt_item cleared the flag, but APktPos_Array has not grown in the model
				// dimension yet, so new_APos_item needs it again.
				AufpListe.rdimAMod = 1;
				AufpListe.new_APos_item();
			}
		} // new_AModel
		/// <summary>
		/// Moves to the next model, if there is one, and to its first point and position; at the
		/// last model it only reloads the current objects from the arrays with unchanged indices.
		/// </summary>
		public static void jump_AModel_Nr()
		{
			if (AufpListe.akt_AModel_ind < AufpListe.AnzAModelle)
			{
				AufpListe.akt_AModel_ind++;
				AufpListe.akt_APkt_ind = 1;
				AufpListe.aktAPos_ind = 1;
			}
			// All three current objects are reloaded in both cases, so any current object not yet
			// stored in the arrays is replaced.
			AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
			AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
			AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
		} // jump_AModel_Nr
		/// <summary>
		/// Mirror of jump_AModel_Nr toward model 1; at model 1 the indices stay and the current
		/// objects are reloaded.
		/// </summary>
		public static void jump_AModel_v()
		{
			if (AufpListe.akt_AModel_ind > 1)
			{
				AufpListe.akt_AModel_ind--;
				AufpListe.akt_APkt_ind = 1;
				AufpListe.aktAPos_ind = 1;
			}
			AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
			AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
			AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
		} // jump_AModel_v
		/// <summary>
		/// With more than one model, removes model ModelNr by clearing its points, moving later
		/// model rows up by one and shrinking all three arrays by one row. Example with 3 models,
		/// deleting 2: row 3 moves to row 2, AnzAModelle becomes 2, and the arrays are rebuilt with
		/// 3 rows. With a single model it renames the current model and sets its point count to 1
		/// without touching the arrays.
		/// </summary>
		public static void del_AModel_Nr(ref int ModelNr)
		{
			if (AufpListe.AnzAModelle > 1)
			{
				AufpListe.akt_AModel = AufpListe.AModel_Array[ModelNr];
				int num = AufpListe.akt_AModel.m_AnzAPkte;
				checked
				{
					// Each pass deletes the model's last point; del_APkt_item reads counts from
					// akt_AModel, set here from ModelNr, but indexes the arrays with
					// akt_AModel_ind. Once one point is left it is reset instead of removed.
					for (int i = 1; i <= num; i++)
					{
						int num2 = AufpListe.akt_AModel.m_AnzAPkte;
						AufpListe.del_APkt_item(ref num2);
					}
					// Shifting runs over the global widths AnzAPkte and AnzAPos, so whole rows
					// move, including slots beyond this model's counts.
					if (ModelNr < AufpListe.AnzAModelle)
					{
						int num3 = ModelNr + 1;
						int anzAModelle = AufpListe.AnzAModelle;
						for (int j = num3; j <= anzAModelle; j++)
						{
							int anzAPkte = AufpListe.AnzAPkte;
							for (int i = 1; i <= anzAPkte; i++)
							{
								int anzAPos = AufpListe.AnzAPos;
								for (int k = 1; k <= anzAPos; k++)
								{
									AufpListe.APktPos_Array[j - 1, i, k] = AufpListe.APktPos_Array[j, i, k];
								}
								AufpListe.APkt_Array[j - 1, i] = AufpListe.APkt_Array[j, i];
							}
							AufpListe.AModel_Array[j - 1] = AufpListe.AModel_Array[j];
						}
					}
					// The current index steps back by one unless it is already 1, so it still lies
					// within 1..AnzAModelle after the count drops.
					if (AufpListe.akt_AModel_ind > 1)
					{
						AufpListe.akt_AModel_ind--;
					}
					AufpListe.AnzAModelle--;
					AufpListe.AModel_Array = (AufpListe.APktModel_Class[])Utils.CopyArray((Array)AufpListe.AModel_Array, new AufpListe.APktModel_Class[AufpListe.AnzAModelle + 1]);
					// The temporary arrays get the reduced model count; rows 1..AnzAModelle are
					// copied in, and row 0 and column 0 are not copied.
					AufpListe.APkt_tmpArray = (AufpListe.APkt_typ[,])Utils.CopyArray((Array)AufpListe.APkt_tmpArray, new AufpListe.APkt_typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1]);
					AufpListe.APktPos_tmpArray = (AufpListe.APos_Typ[,,])Utils.CopyArray((Array)AufpListe.APktPos_tmpArray, new AufpListe.APos_Typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1, AufpListe.AnzAPos + 1]);
					int anzAModelle2 = AufpListe.AnzAModelle;
					for (int j = 1; j <= anzAModelle2; j++)
					{
						int anzAPkte2 = AufpListe.AnzAPkte;
						for (int i = 1; i <= anzAPkte2; i++)
						{
							int anzAPos2 = AufpListe.AnzAPos;
							for (int k = 1; k <= anzAPos2; k++)
							{
								AufpListe.APktPos_tmpArray[j, i, k] = AufpListe.APktPos_Array[j, i, k];
							}
							AufpListe.APkt_tmpArray[j, i] = AufpListe.APkt_Array[j, i];
						}
					}
					// Both arrays are dropped before CopyArray, so they are rebuilt empty at the
					// smaller size and then refilled from the temporary copies.
					AufpListe.APkt_Array = null;
					AufpListe.APktPos_Array = null;
					AufpListe.APkt_Array = (AufpListe.APkt_typ[,])Utils.CopyArray((Array)AufpListe.APkt_Array, new AufpListe.APkt_typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1]);
					AufpListe.APktPos_Array = (AufpListe.APos_Typ[,,])Utils.CopyArray((Array)AufpListe.APktPos_Array, new AufpListe.APos_Typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1, AufpListe.AnzAPos + 1]);
					int anzAModelle3 = AufpListe.AnzAModelle;
					for (int j = 1; j <= anzAModelle3; j++)
					{
						int anzAPkte3 = AufpListe.AnzAPkte;
						for (int i = 1; i <= anzAPkte3; i++)
						{
							int anzAPos3 = AufpListe.AnzAPos;
							for (int k = 1; k <= anzAPos3; k++)
							{
								AufpListe.APktPos_Array[j, i, k] = AufpListe.APktPos_tmpArray[j, i, k];
							}
							AufpListe.APkt_Array[j, i] = AufpListe.APkt_tmpArray[j, i];
						}
					}
					AufpListe.APkt_tmpArray = null;
					AufpListe.APktPos_tmpArray = null;
					AufpListe.akt_APkt_ind = 1;
					AufpListe.aktAPos_ind = 1;
				}
			}
			else
			{
				// With only one model, nothing is removed: its name becomes "Neues Modell" and its
				// point count 1, while its point and position rows keep their contents.
				AufpListe.akt_AModel.m_AnzAPkte = 1;
				AufpListe.akt_AModel.m_name = "Neues Modell";
				AufpListe.akt_AModel_ind = 1;
				AufpListe.akt_APkt_ind = 1;
				AufpListe.aktAPos_ind = 1;
			}
			AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
			AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
			AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
		} // del_AModel_Nr
		/// <summary>
		/// Writes models 1..AnzAModelle in order to amo.dat, then the model count to amodat.dat;
		/// einlesen_AModelle reads them back in the same order.
		/// </summary>
		public static void save_APktModel()
		{
			AufpListe.FIO.Open(Settings.projektverzeichnis + "amo.dat", FileMode.Create);
			int num = checked(AufpListe.AnzAModelle);
			for (int i = 1; i <= num; i++)
			{
				ObjectSerializer fIO = AufpListe.FIO;
				object obj;
				// WriteClass takes the object by ref; if it hands back a different object, that
				// one replaces the array slot.
				object obj2 = obj = AufpListe.AModel_Array[i];
				fIO.WriteClass(ref obj);
				if (obj != obj2)
				{
					AufpListe.AModel_Array[i] = (AufpListe.APktModel_Class)obj;
				}
			}
			AufpListe.FIO.Close();
			// The count goes to its own file so loading can size AModel_Array before reading
			// amo.dat.
			AufpListe.FIO.Open(Settings.projektverzeichnis + "amodat.dat", FileMode.Create);
			ObjectSerializer fIO2 = AufpListe.FIO;
			object obj3 = AufpListe.AnzAModelle;
			fIO2.WriteClass(ref obj3);
			AufpListe.AnzAModelle = Conversions.ToInteger(obj3);
			AufpListe.FIO.Close();
		} // save_APktModel
		/// <summary>
		/// Loads the model count and the models, and resets AnzAPkte and AnzAPos to 0 so
		/// einlesen_APkte and einlesen_APositionen can regrow them to the largest counts found. If
		/// the count file is empty, it creates one new model called "Neues Modell" instead, which
		/// needs the arrays allocated beforehand.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public static void einlesen_AModelle()
		{
			AufpListe.AnzAPkte = 0;
			AufpListe.AnzAPos = 0;
			// VB random-access file number 2 with 4-byte records; the hard-coded number means no
			// other code may hold file 2 open during this call.
			FileSystem.FileOpen(2, Settings.projektverzeichnis + "amodat.dat", OpenMode.Random, OpenAccess.Default, OpenShare.Default, 4);
			int anzAModelle = 0;
			if (checked(FileSystem.EOF(2)))
			{
				FileSystem.FileClose(new int[]
				{
					2
				});
				anzAModelle = 0;
				AufpListe.akt_AModel.m_name = "Neues Modell";
				AufpListe.new_AModel();
				return;
			}
			// Record 1 holds the model count as an integer.
			FileSystem.FileGet(2, ref anzAModelle, 1L);
			FileSystem.FileClose(new int[]
			{
				2
			});
			AufpListe.AnzAModelle = anzAModelle;
			AufpListe.FIO.Open(Settings.projektverzeichnis + "amo.dat", FileMode.Open);
			checked
			{
				// Each model is read into a fresh object and stored at slots 1..count, so slot 0
				// stays empty.
				AufpListe.AModel_Array = new AufpListe.APktModel_Class[anzAModelle + 1];
				int anzAModelle2 = AufpListe.AnzAModelle;
				for (int i = 1; i <= anzAModelle2; i++)
				{
					AufpListe.akt_AModel = new AufpListe.APktModel_Class();
					ObjectSerializer fIO = AufpListe.FIO;
					object obj;
					object obj2 = obj = AufpListe.akt_AModel;
					fIO.ReadClass(ref obj);
					if (obj != obj2)
					{
						AufpListe.akt_AModel = (AufpListe.APktModel_Class)obj;
					}
					AufpListe.AModel_Array[i] = AufpListe.akt_AModel;
				}
				AufpListe.FIO.Close();
			}
		} // einlesen_AModelle
		/// <summary>
		/// Leaves a [1,1] point array with only unused slot 0 and a zero width, so the next
		/// new_APkt_item raises AnzAPkte to 1.
		/// </summary>
		public static void init_APkt_Array()
		{
			AufpListe.AnzAPkte = 0;
			AufpListe.akt_APkt_ind = 0;
			AufpListe.APkt_Array = null;
			AufpListe.APkt_Array = new AufpListe.APkt_typ[1, 1];
		} // init_APkt_Array
		public static void kill_APktArray()
		{
			AufpListe.APkt_Array = null;
			AufpListe.AnzAPkte = 0;
		} // kill_APktArray
		/// <summary>
		/// Appends a point after the current model's last point and makes it current; it adds no
		/// position, which is left to the caller. A later point copies the previous point's name
		/// and GrenzWert with zeroed values, and a_s1 keeps the constructor's text. The first point
		/// gets "Neuer Aufpunkt" and GrenzWert 1. The array grows in the point dimension only when
		/// this model's count passes AnzAPkte, and in the model dimension when rdimAMod is set.
		/// </summary>
		public static void new_APkt_item()
		{
			AufpListe.APkt_typ aPkt_typ = new AufpListe.APkt_typ();
			checked
			{
				AufpListe.akt_AModel.m_AnzAPkte++;
				AufpListe.AModel_Array[AufpListe.akt_AModel_ind] = AufpListe.akt_AModel;
				AufpListe.akt_APkt_ind = AufpListe.akt_AModel.m_AnzAPkte;
				if (AufpListe.akt_APkt_ind > 1)
				{
					aPkt_typ.GrenzWert = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind - 1].GrenzWert;
					aPkt_typ.Bezeichnung = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind - 1].Bezeichnung;
					aPkt_typ.a_a1 = 0f;
					aPkt_typ.a_a2 = 0f;
					aPkt_typ.a_a3 = 0f;
					aPkt_typ.a_a4 = 0f;
					aPkt_typ.a_a5 = 0f;
					aPkt_typ.a_l1 = 0;
					aPkt_typ.a_l2 = 0;
					aPkt_typ.a_AnzPos = 0;
				}
				else
				{
					aPkt_typ.Bezeichnung = "Neuer Aufpunkt";
					aPkt_typ.GrenzWert = 1;
					aPkt_typ.a_a1 = 0f;
					aPkt_typ.a_a2 = 0f;
					aPkt_typ.a_a3 = 0f;
					aPkt_typ.a_a4 = 0f;
					aPkt_typ.a_a5 = 0f;
					aPkt_typ.a_s1 = "";
					aPkt_typ.a_l1 = 0;
					aPkt_typ.a_l2 = 0;
					aPkt_typ.a_AnzPos = 0;
				}
				// num is 1 when the point dimension grows by one; with rdimAMod it fixes the old
				// extent to copy. Example: 2 models, AnzAPkte 3, the current model goes from 3 to
				// 4 points, so num = 1 and AnzAPkte = 4; rows 0..2 and columns 0..3 are copied
				// into a new [3,5] array.
				int num = 0;
				if (AufpListe.akt_AModel.m_AnzAPkte > AufpListe.AnzAPkte)
				{
					num = 1;
					AufpListe.AnzAPkte++;
				}
				// The array is copied into a temporary array and back into a new one, which keeps
				// every old slot while the size changes.
				AufpListe.APkt_tmpArray = new AufpListe.APkt_typ[AufpListe.AnzAModelle - AufpListe.rdimAMod + 1, AufpListe.AnzAPkte - num + 1];
				int num2 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num2; i++)
				{
					int num3 = AufpListe.AnzAPkte - num;
					for (int j = 0; j <= num3; j++)
					{
						AufpListe.APkt_tmpArray[i, j] = AufpListe.APkt_Array[i, j];
					}
				}
				AufpListe.APkt_Array = null;
				AufpListe.APkt_Array = (AufpListe.APkt_typ[,])Utils.CopyArray((Array)AufpListe.APkt_Array, new AufpListe.APkt_typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1]);
				int num4 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num4; i++)
				{
					int num5 = AufpListe.AnzAPkte - num;
					for (int j = 0; j <= num5; j++)
					{
						AufpListe.APkt_Array[i, j] = AufpListe.APkt_tmpArray[i, j];
					}
				}
				AufpListe.APkt_tmpArray = null;
				// The new point is stored only after the rebuild, because the rebuild copies only
				// the old extent.
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = aPkt_typ;
				AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				// rdimAPkt keeps num so the next new_APos_item copies only the old point columns
				// of APktPos_Array.
				AufpListe.rdimAMod = 0;
				AufpListe.rdimAPkt = num;
			}
		} // new_APkt_item
		/// <summary>
		/// Inserts a new point in front of the current point and gives it one position. The point
		/// is first appended at the end like in new_APkt_item, with one position, so both arrays
		/// are wide enough. Then points and their position rows from the saved index onward move up
		/// one slot, and the new point goes into the freed slot. Example: 3 points, current 2: the
		/// count becomes 4, 3 moves to 4, 2 moves to 3, and the new point lands in 2.
		/// </summary>
		public static void einf_auf_item()
		{
			AufpListe.APkt_typ aPkt_typ = new AufpListe.APkt_typ();
			checked
			{
				// The insertion point is kept because the index is moved to the end slot while the
				// arrays grow.
				int akt_APkt_ind = AufpListe.akt_APkt_ind;
				AufpListe.akt_AModel.m_AnzAPkte++;
				AufpListe.AModel_Array[AufpListe.akt_AModel_ind] = AufpListe.akt_AModel;
				AufpListe.akt_APkt_ind = AufpListe.akt_AModel.m_AnzAPkte;
				if (AufpListe.akt_APkt_ind > 1)
				{
					// When other points exist, the new point takes the name, limit value and text
					// of the current point, and its measured values are zeroed.
					aPkt_typ.GrenzWert = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, akt_APkt_ind].GrenzWert;
					aPkt_typ.Bezeichnung = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, akt_APkt_ind].Bezeichnung;
					aPkt_typ.a_s1 = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, akt_APkt_ind].a_s1;
					aPkt_typ.a_a1 = 0f;
					aPkt_typ.a_a2 = 0f;
					aPkt_typ.a_a3 = 0f;
					aPkt_typ.a_a4 = 0f;
					aPkt_typ.a_a5 = 0f;
					aPkt_typ.a_l1 = 0;
					aPkt_typ.a_l2 = 0;
					aPkt_typ.a_AnzPos = 0;
				}
				else
				{
					aPkt_typ.Bezeichnung = "Neuer Aufpunkt";
					aPkt_typ.GrenzWert = 1;
					aPkt_typ.a_a1 = 0f;
					aPkt_typ.a_a2 = 0f;
					aPkt_typ.a_a3 = 0f;
					aPkt_typ.a_a4 = 0f;
					aPkt_typ.a_a5 = 0f;
					aPkt_typ.a_s1 = "";
					aPkt_typ.a_l1 = 0;
					aPkt_typ.a_l2 = 0;
					aPkt_typ.a_AnzPos = 0;
				}
				int num2 = 0;
				if (AufpListe.akt_AModel.m_AnzAPkte > AufpListe.AnzAPkte)
				{
					num2 = 1;
					AufpListe.AnzAPkte++;
				}
				AufpListe.APkt_tmpArray = new AufpListe.APkt_typ[AufpListe.AnzAModelle - AufpListe.rdimAMod + 1, AufpListe.AnzAPkte - num2 + 1];
				int num4 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num4; i++)
				{
					int num5 = AufpListe.AnzAPkte - num2;
					for (int j = 0; j <= num5; j++)
					{
						AufpListe.APkt_tmpArray[i, j] = AufpListe.APkt_Array[i, j];
					}
				}
				AufpListe.APkt_Array = null;
				AufpListe.APkt_Array = (AufpListe.APkt_typ[,])Utils.CopyArray((Array)AufpListe.APkt_Array, new AufpListe.APkt_typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1]);
				int num6 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num6; i++)
				{
					int num7 = AufpListe.AnzAPkte - num2;
					for (int j = 0; j <= num7; j++)
					{
						AufpListe.APkt_Array[i, j] = AufpListe.APkt_tmpArray[i, j];
					}
				}
				AufpListe.APkt_tmpArray = null;
				AufpListe.akt_APkt_ind = AufpListe.akt_AModel.m_AnzAPkte;
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = aPkt_typ;
				AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				AufpListe.rdimAMod = 0;
				AufpListe.rdimAPkt = num2;
				// This call counts a position on the new point and widens APktPos_Array for the
				// end slot if needed, before the shift below moves the end point's rows.
				AufpListe.new_APos_item();
				// Shifting runs from the top down so no slot is overwritten before it is copied;
				// the end slot's earlier contents are overwritten by the old last point.
				int num8 = AufpListe.akt_AModel.m_AnzAPkte - 1;
				for (int i = num8; i >= akt_APkt_ind; i += -1)
				{
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, i + 1] = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, i];
				}
				int num9 = AufpListe.akt_AModel.m_AnzAPkte - 1;
				for (int i = num9; i >= akt_APkt_ind; i += -1)
				{
					int anzAPos = AufpListe.AnzAPos;
					for (int j = 1; j <= anzAPos; j++)
					{
						AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, i + 1, j] = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, i, j];
					}
				}
				// The new point returns to the saved index, and new_APos_item below gives it
				// position 1 there.
				AufpListe.akt_APkt_ind = akt_APkt_ind;
				// The position added to the end slot above was counted on this point too.
				aPkt_typ.a_AnzPos = 0;
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = aPkt_typ;
				AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				AufpListe.new_APos_item();
			}
		} // einf_auf_item
		/// <summary>
		/// Stores the current point and position back into the arrays, then moves to the next point
		/// of the current model, if any, and to its first position.
		/// </summary>
		public static void jump_APkt_n()
		{
			// Writing back first keeps a current object that was replaced rather than edited from
			// being lost when the index moves.
			AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
			AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind] = AufpListe.aktAPos;
			checked
			{
				if (AufpListe.akt_APkt_ind < AufpListe.AModel_Array[AufpListe.akt_AModel_ind].m_AnzAPkte)
				{
					AufpListe.akt_APkt_ind++;
					AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
					AufpListe.aktAPos_ind = 1;
					AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
				}
			}
		} // jump_APkt_n
		/// <summary>
		/// Same as jump_APkt_n but toward point 1; at point 1 only the write-back happens.
		/// </summary>
		public static void jump_APkt_v()
		{
			AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
			AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind] = AufpListe.aktAPos;
			checked
			{
				if (AufpListe.akt_APkt_ind > 1)
				{
					AufpListe.akt_APkt_ind--;
					AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
					AufpListe.aktAPos_ind = 1;
					AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
				}
			}
		} // jump_APkt_v
		/// <summary>
		/// In the current model, removes point APkt_Nr by clearing its positions and moving later
		/// points and their position rows down by one. Example: 3 points, deleting 2 leaves the old
		/// points 1 and 3 as 1 and 2, with the count at 2 and point 1 current. A model's only point
		/// is instead reset in place with a position count of 1.
		/// </summary>
		public static void del_APkt_item(ref int APkt_Nr)
		{
			checked
			{
				if (AufpListe.akt_AModel.m_AnzAPkte > 1)
				{
					AufpListe.akt_APkt_ind = APkt_Nr;
					AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr];
					int num = AufpListe.akt_APkt.a_AnzPos;
					// Each pass deletes the point's last position; when only one is left,
					// del_APosition resets it instead of removing it.
					for (int i = 1; i <= num; i++)
					{
						int num2 = AufpListe.akt_APkt.a_AnzPos;
						AufpListe.del_APosition(ref num2);
					}
					// Position rows move over the global width AnzAPkte, not just this model's
					// point count.
					if (APkt_Nr < AufpListe.AnzAPkte)
					{
						int num3 = APkt_Nr + 1;
						int anzAPkte = AufpListe.AnzAPkte;
						for (int i = num3; i <= anzAPkte; i++)
						{
							int anzAPos = AufpListe.AnzAPos;
							for (int j = 1; j <= anzAPos; j++)
							{
								AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, i - 1, j] = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, i, j];
							}
						}
					}
					// Deleting the last point needs no shift; the count decrement alone drops it.
					if (AufpListe.akt_AModel.m_AnzAPkte != APkt_Nr)
					{
						int num3 = APkt_Nr + 1;
						int m_AnzAPkte = AufpListe.akt_AModel.m_AnzAPkte;
						for (int i = num3; i <= m_AnzAPkte; i++)
						{
							AufpListe.APkt_Array[AufpListe.akt_AModel_ind, i - 1] = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, i];
						}
					}
					// The current index ends one below the deleted point, or at 1.
					AufpListe.akt_AModel.m_AnzAPkte--;
					if (AufpListe.akt_APkt_ind > 1)
					{
						AufpListe.akt_APkt_ind--;
					}
					AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				}
				else
				{
					// A single point is reset field by field in its slot, and its position count
					// is set to 1 so the slot keeps one position.
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].Bezeichnung = "Neuer Aufpunkt";
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].GrenzWert = 1;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_a1 = 0f;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_a2 = 0f;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_a3 = 0f;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_a4 = 0f;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_a5 = 0f;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_s1 = "";
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_l1 = 0;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_l2 = 0;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, APkt_Nr].a_AnzPos = 1;
					AufpListe.akt_APkt_ind = 1;
					AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				}
				// akt_AModel and akt_APkt are stored back so the arrays hold the new counts, and
				// the current position becomes the first one of the current point.
				AufpListe.aktAPos_ind = 1;
				AufpListe.AModel_Array[AufpListe.akt_AModel_ind] = AufpListe.akt_AModel;
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
				AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
			}
		} // del_APkt_item
		/// <summary>
		/// Writes every point of models 1..AnzAModelle to auf.dat in model-then-point order, each
		/// model contributing m_AnzAPkte records; einlesen_APkte relies on this order and these
		/// counts.
		/// </summary>
		public static void APktDat_Speichern()


		{
			checked
			{


				AufpListe.FIO.Open(Settings.projektverzeichnis + "auf.dat", FileMode.Create);
				int anzAModelle = AufpListe.AnzAModelle;
				for (int j = 1; j <= anzAModelle; j++)
				{
					int m_AnzAPkte = AufpListe.AModel_Array[j].m_AnzAPkte;
					for (int i = 1; i <= m_AnzAPkte; i++)
					{
						ObjectSerializer fIO = AufpListe.FIO;
						object obj;
						object obj2 = obj = AufpListe.APkt_Array[j, i];
						fIO.WriteClass(ref obj);
						if (obj != obj2)
						{
							AufpListe.APkt_Array[j, i] = (AufpListe.APkt_typ)obj;
						}
					}
				}
				AufpListe.FIO.Close();
			}
		} // APktDat_Speichern
		/// <summary>
		/// Reads auf.dat after einlesen_AModelle, taking each model's point count from AModel_Array
		/// to know how many records belong to it. Example: models with 2, 5 and 3 points grow
		/// AnzAPkte from 0 to 2 and then 5, leaving a [4,6] array. Slots beyond a model's count
		/// stay null.
		/// </summary>
		public static void einlesen_APkte()
		{
			AufpListe.FIO.Open(Settings.projektverzeichnis + "auf.dat", FileMode.Open);
			AufpListe.APkt_Array = null;
			// Starts with a point width of 1 (two columns); widening happens as larger models are
			// met, and CopyArray keeps points already read.
			AufpListe.APkt_Array = new AufpListe.APkt_typ[checked(AufpListe.AnzAModelle + 1), 2];
			int anzAModelle = AufpListe.AnzAModelle;
			for (int j = 1; j <= anzAModelle; j++)
			{
				if (AufpListe.AModel_Array[j].m_AnzAPkte != 0)
				{
					if (AufpListe.AModel_Array[j].m_AnzAPkte > AufpListe.AnzAPkte)
					{
						AufpListe.AnzAPkte = AufpListe.AModel_Array[j].m_AnzAPkte;
						AufpListe.APkt_Array = (AufpListe.APkt_typ[,])Utils.CopyArray((Array)AufpListe.APkt_Array, new AufpListe.APkt_typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1]);
					}
					int m_AnzAPkte = AufpListe.AModel_Array[j].m_AnzAPkte;
					for (int i = 1; i <= m_AnzAPkte; i++)
					{
						AufpListe.APkt_Array[j, i] = new AufpListe.APkt_typ();
						AufpListe.akt_APkt_ind = i;
						ObjectSerializer fIO = AufpListe.FIO;
						object obj;
						object obj2 = obj = AufpListe.APkt_Array[j, i];
						fIO.ReadClass(ref obj);
						if (obj != obj2)
						{
							AufpListe.APkt_Array[j, i] = (AufpListe.APkt_typ)obj;
						}
					}
				}
			}
			AufpListe.FIO.Close();
			// Selects model 1 and its point 1; the current position is left for
			// einlesen_APositionen to set.
			AufpListe.akt_AModel_ind = 1;
			AufpListe.akt_APkt_ind = 1;
			AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
			AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
		} // einlesen_APkte
		/// <summary>
		/// Leaves a [1,1,1] position array with only slot 0, so the next new_APos_item raises
		/// AnzAPos to 1.
		/// </summary>
		public static void init_APos_Array()
		{
			AufpListe.AnzAPos = 0;
			AufpListe.aktAPos_ind = 0;
			AufpListe.APktPos_Array = null;
			AufpListe.APktPos_Array = new AufpListe.APos_Typ[1, 1, 1];
		} // init_APos_Array
		public static void kill_apofeld()
		{
			AufpListe.APktPos_Array = null;
			AufpListe.AnzAPos = 0;
		} // kill_apofeld
		/// <summary>
		/// Appends a position to the current point and makes it current, rebuilding APktPos_Array
		/// at the current counts. The third dimension grows by one only when the new index passes
		/// AnzAPos. rdimAMod and rdimAPkt keep the copy within the old array when the model or
		/// point counts have just grown. Example: AnzAModelle 2, AnzAPkte 3, AnzAPos 2, and a point
		/// with 2 positions: index 3 gives AnzAPos 3, rows 0..2, 0..3, 0..2 are copied, and the new
		/// array is [3,4,4].
		/// </summary>
		public static void new_APos_item()
		{
			checked
			{
				AufpListe.akt_APkt.a_AnzPos++;
				AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
				AufpListe.aktAPos_ind = AufpListe.akt_APkt.a_AnzPos;
				AufpListe.aktAPos = new AufpListe.APos_Typ();
				AufpListe.aktAPos.m_pos = "Neue Position";
				AufpListe.aktAPos.m_x = 0f;
				AufpListe.aktAPos.m_y = 0f;
				AufpListe.aktAPos.m_z = 0f;
				// The default time value comes from column 7 of row GrenzWert + 1 in
				// GewListe.aktgrw.g_n, converted to float.
				AufpListe.aktAPos.m_t = Conversions.ToSingle(GewListe.aktgrw.g_n[AufpListe.akt_APkt.GrenzWert + 1, 7].value);
				AufpListe.aktAPos.m_uSvh = 0f;
				AufpListe.aktAPos.m_mSva = 0f;
				AufpListe.aktAPos.m_a3 = 0f;
				AufpListe.aktAPos.m_a4 = 0f;
				AufpListe.aktAPos.m_a5 = 0f;
				AufpListe.aktAPos.m_s1 = "";
				AufpListe.aktAPos.m_l1 = 0;
				AufpListe.aktAPos.m_l2 = 0;
				int num = 0;
				if (AufpListe.aktAPos_ind > AufpListe.AnzAPos)
				{
					num = 1;
					AufpListe.AnzAPos++;
				}
				AufpListe.APktPos_tmpArray = new AufpListe.APos_Typ[AufpListe.AnzAModelle - AufpListe.rdimAMod + 1, AufpListe.AnzAPkte - AufpListe.rdimAPkt + 1, AufpListe.AnzAPos - num + 1];
				int num2 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num2; i++)
				{
					int num3 = AufpListe.AnzAPkte - AufpListe.rdimAPkt;
					for (int j = 0; j <= num3; j++)
					{
						int num4 = AufpListe.AnzAPos - num;
						for (int k = 0; k <= num4; k++)
						{
							AufpListe.APktPos_tmpArray[i, j, k] = AufpListe.APktPos_Array[i, j, k];
						}
					}
				}
				AufpListe.APktPos_Array = null;
				AufpListe.APktPos_Array = (AufpListe.APos_Typ[,,])Utils.CopyArray((Array)AufpListe.APktPos_Array, new AufpListe.APos_Typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1, AufpListe.AnzAPos + 1]);
				int num5 = AufpListe.AnzAModelle - AufpListe.rdimAMod;
				for (int i = 0; i <= num5; i++)
				{
					int num6 = AufpListe.AnzAPkte - AufpListe.rdimAPkt;
					for (int j = 0; j <= num6; j++)
					{
						int num7 = AufpListe.AnzAPos - num;
						for (int k = 0; k <= num7; k++)
						{
							AufpListe.APktPos_Array[i, j, k] = AufpListe.APktPos_tmpArray[i, j, k];
						}
					}
				}
				AufpListe.APktPos_tmpArray = null;
				// The new position is stored after the rebuild, at the current model, point and
				// new index.
				AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind] = AufpListe.aktAPos;
				AufpListe.rdimAMod = 0;
				AufpListe.rdimAPkt = 0;
			}
		} // new_APos_item
		/// <summary>
		/// Moves within 1..a_AnzPos of the current point; unlike the point jumps, it does not write
		/// the current position back first.
		/// </summary>
		public static void jump_APos_next()
		{
			checked
			{
				if (AufpListe.aktAPos_ind < AufpListe.akt_APkt.a_AnzPos)
				{
					AufpListe.aktAPos_ind++;
					AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
				}
			}
		} // jump_APos_next
		public static void jump_APos_back()
		{
			checked
			{
				if (AufpListe.aktAPos_ind > 1)
				{
					AufpListe.aktAPos_ind--;
					AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
				}
			}
		} // jump_APos_back
		/// <summary>
		/// Writes positions to apo.dat in model, point and position order, using each point's
		/// a_AnzPos as its record count; einlesen_APositionen reads them in the same nesting.
		/// </summary>
		public static void save_APos()
		{
			AufpListe.FIO.Open(Settings.projektverzeichnis + "apo.dat", FileMode.Create);
			int anzAModelle = AufpListe.AnzAModelle;
			for (int j = 1; j <= anzAModelle; j++)
			{
				int m_AnzAPkte = AufpListe.AModel_Array[j].m_AnzAPkte;
				for (int i = 1; i <= m_AnzAPkte; i++)
				{
					int a_AnzPos = AufpListe.APkt_Array[j, i].a_AnzPos;
					for (int k = 1; k <= a_AnzPos; k++)
					{
						ObjectSerializer fIO = AufpListe.FIO;
						object obj;
						object obj2 = obj = AufpListe.APktPos_Array[j, i, k];
						fIO.WriteClass(ref obj);
						if (obj != obj2)
						{
							AufpListe.APktPos_Array[j, i, k] = (AufpListe.APos_Typ)obj;
						}
					}
				}
			}
			AufpListe.FIO.Close();
		} // save_APos
		/// <summary>
		/// Reads apo.dat after einlesen_APkte, whose counts tell how many records belong to each
		/// point, and widens the third dimension to the largest a_AnzPos met. Then it selects model
		/// 1, point 1, position 1.
		/// </summary>
		public static void einlesen_APositionen()
		{
			AufpListe.FIO.Open(Settings.projektverzeichnis + "apo.dat", FileMode.Open);
			AufpListe.APktPos_Array = null;
			// The third dimension starts at 2 slots and grows as needed, while CopyArray keeps
			// positions already read.
			AufpListe.APktPos_Array = new AufpListe.APos_Typ[checked(AufpListe.AnzAModelle + 1), checked(AufpListe.AnzAPkte + 1), 2];
			int anzAModelle = AufpListe.AnzAModelle;
			for (int j = 1; j <= anzAModelle; j++)
			{
				int anzAPkte = AufpListe.AnzAPkte;
				for (int i = 1; i <= anzAPkte; i++)
				{
					// Null slots are points beyond a model's count, which APktDat_Speichern never
					// wrote, so skipping them keeps the file and loop in step.
					if (AufpListe.APkt_Array[j, i] != null && AufpListe.APkt_Array[j, i].a_AnzPos != 0)
					{
						if (AufpListe.APkt_Array[j, i].a_AnzPos > AufpListe.AnzAPos)
						{
							AufpListe.AnzAPos = AufpListe.APkt_Array[j, i].a_AnzPos;
							AufpListe.APktPos_Array = (AufpListe.APos_Typ[,,])Utils.CopyArray((Array)AufpListe.APktPos_Array, new AufpListe.APos_Typ[AufpListe.AnzAModelle + 1, AufpListe.AnzAPkte + 1, AufpListe.AnzAPos + 1]);
						}
						int a_AnzPos = AufpListe.APkt_Array[j, i].a_AnzPos;
						for (int k = 1; k <= a_AnzPos; k++)
						{
							AufpListe.aktAPos = new AufpListe.APos_Typ();
							AufpListe.aktAPos_ind = k;
							ObjectSerializer fIO = AufpListe.FIO;
							object obj;
							object obj2 = obj = AufpListe.aktAPos;
							fIO.ReadClass(ref obj);
							if (obj != obj2)
							{
								AufpListe.aktAPos = (AufpListe.APos_Typ)obj;
							}
							AufpListe.APktPos_Array[j, i, k] = AufpListe.aktAPos;
						}
					}
				}
			}
			AufpListe.FIO.Close();
			AufpListe.akt_AModel_ind = 1;
			AufpListe.akt_APkt_ind = 1;
			AufpListe.aktAPos_ind = 1;
			AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
			AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
			AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
		} // einlesen_APositionen
		/// <summary>
		/// Removes position APos_Nr of the current point by moving later positions down one slot
		/// and lowering the count. Example: 4 positions, deleting 2 moves 3 to 2 and 4 to 3,
		/// leaving a count of 3. A point's last remaining position is reset rather than removed,
		/// and a count of 0 changes nothing but the reload at the end.
		/// </summary>
		public static void del_APosition(ref int APos_Nr)
		{
			checked
			{
				if (AufpListe.akt_APkt.a_AnzPos > 1)
				{
					// Deleting the last position needs no shift; the count decrement alone drops
					// it.
					if (AufpListe.akt_APkt.a_AnzPos != APos_Nr)
					{
						int num = APos_Nr + 1;
						int a_AnzPos = AufpListe.akt_APkt.a_AnzPos;
						for (int i = num; i <= a_AnzPos; i++)
						{
							AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, i - 1] = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, i];
						}
					}
					// The decremented count is written back through akt_APkt so APkt_Array and the
					// save loop see it.
					AufpListe.akt_APkt.a_AnzPos--;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
					if (AufpListe.aktAPos_ind > 1)
					{
						AufpListe.aktAPos_ind--;
					}
				}
				else if (AufpListe.akt_APkt.a_AnzPos == 1)
				{
					// The current position object is reset and stored as slot 1, whatever APos_Nr
					// was; m_t becomes 0, not the table default used by new_APos_item.
					AufpListe.aktAPos.m_pos = "Neue Position";
					AufpListe.aktAPos.m_x = 0f;
					AufpListe.aktAPos.m_y = 0f;
					AufpListe.aktAPos.m_z = 0f;
					AufpListe.aktAPos.m_t = 0f;
					AufpListe.aktAPos.m_uSvh = 0f;
					AufpListe.aktAPos.m_mSva = 0f;
					AufpListe.aktAPos.m_a3 = 0f;
					AufpListe.aktAPos.m_a4 = 0f;
					AufpListe.aktAPos.m_a5 = 0f;
					AufpListe.aktAPos.m_s1 = "";
					AufpListe.aktAPos.m_l1 = 0;
					AufpListe.aktAPos.m_l2 = 0;
					AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, 1] = AufpListe.aktAPos;
					AufpListe.aktAPos_ind = 1;
					AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind] = AufpListe.akt_APkt;
				}
				// The current model, point and position objects are reloaded from the arrays so
				// they match the indices after the change.
				AufpListe.akt_AModel = AufpListe.AModel_Array[AufpListe.akt_AModel_ind];
				AufpListe.akt_APkt = AufpListe.APkt_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind];
				AufpListe.aktAPos = AufpListe.APktPos_Array[AufpListe.akt_AModel_ind, AufpListe.akt_APkt_ind, AufpListe.aktAPos_ind];
			}
		} // del_APosition
	} // AufpListe
} // GalleTra
