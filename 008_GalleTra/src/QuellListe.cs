/*
 * Holds a three-level, 1-based store of source data in static arrays: models in
 * QModel_Array[model], their points in QPkt_Array[model, point] and each point's positions in
 * QPos_Array[model, point, position], with index 0 left unused in every dimension. AnzModel counts
 * models, while AnzQPkt and AnzQPos are the largest point and position counts seen in any model or
 * point and so fix the array widths; each record's own m_AnzQPkt or m_AnzQPos says how many of its
 * slots are in use. The cursors i_Model, i_QPkt and i_QPos select the current records, which are
 * mirrored in Daten_iModel, Daten_iQPkt and Daten_iQPos, and the add, insert, delete and jump
 * methods move cursors and records together. Arrays grow by copying through the tmp arrays, guided
 * by the rdim flags. Loading must run models, then points, then positions, because each step sizes
 * its arrays from the counts loaded by the step before.
 */
using Microsoft.VisualBasic;
using System;
using System.IO;

namespace GalleTra
{

	public static class QuellListe
	{

	public class QModel_Class
	{
		public QModel_Class() : base()
		{
			m_name = "m_name";
		}

		[VBFixedString(20)]
		public string m_name;
		/// <summary>
		/// Number of points in use for this model; new_QPkt, einf_QPkt and del_QPktnr keep it in
		/// step with the model's row in QPkt_Array.
		/// </summary>
		public int m_AnzQPkt;
	}

	// Quellparameter ----------------------------------
	public static QModel_Class[] QModel_Array = null;
	public static QModel_Class[] QModel_tmpArray = null;
	/// <summary>
	/// 1-based index of the current model; it is 0 only after init_QModel_Array.
	/// </summary>
	public static int i_Model;
	/// <summary>
	/// Number of models; new_QModel, del_iQModel and load_QModel size QModel_Array to AnzModel + 1
	/// slots.
	/// </summary>
	public static int AnzModel;
	private const int Size_Model = 24;

	public static QModel_Class Daten_iModel = new QModel_Class();

	// Position eines Punktes in der rechten Liste ----------
	public class QPkt_Class
	{
		public QPkt_Class() : base()
		{
			m_name = "m_name";
		}

		[VBFixedString(20)]
		public string m_name;
		public float m_nom_akt;
		public float m_Kenn_Dl;
		public int m_energie;
		/// <summary>
		/// Number of positions in use for this point in QPos_Array; new_QPos raises it and
		/// del_QPosNr lowers it, but del_QPosNr never takes it below 1.
		/// </summary>
		public int m_AnzQPos;
	}

	/// <summary>
	/// The second dimension is AnzQPkt + 1 wide for every model, so rows of models with fewer
	/// points have unused slots at the end.
	/// </summary>
	public static QPkt_Class[,] QPkt_Array = null;
	/// <summary>
	/// Scratch copy used while QPkt_Array is rebuilt at a new size; it is set back to null after
	/// each use, and del_iQModel passes it to CopyArray expecting no old contents.
	/// </summary>
	public static QPkt_Class[,] QPkt_tmpArray = null;
	public static int i_QPkt;
	/// <summary>
	/// Largest point count of any model, i.e. the used width of QPkt_Array's second dimension; it
	/// is raised only in new_QPkt, einf_QPkt and load_QPkt, and deletions leave it unchanged.
	/// </summary>
	public static int AnzQPkt;
	private const int Size_QPkt = 36;

	public static QPkt_Class Daten_iQPkt = new QPkt_Class();

	// Einzelner Quell-Punkt
	public class QPktPos_Class
	{
		public QPktPos_Class() : base()
		{
			m_pos = "m_pos";
		}

		[VBFixedString(20)]
		public string m_pos;
		public float m_x;
		public float m_y;
		public float m_z;
		public float m_Zeit;
		public float m_Fak_appl;
		public float m_Fak_HWZ;
		public float m_Fak_eff;
		public float m_maAkt;
		public float m_effAkt;
		public float m_eff;
	}

	/// <summary>
	/// Sized AnzModel + 1 by AnzQPkt + 1 by AnzQPos + 1.
	/// </summary>
	public static QPktPos_Class[,,] QPos_Array = null;
	public static QPktPos_Class[,,] QPktPos_tmpArray = null;
	public static int i_QPos;
	/// <summary>
	/// Largest position count of any point, the used width of QPos_Array's third dimension;
	/// deletions do not lower it.
	/// </summary>
	public static int AnzQPos;
	/// <summary>
	/// Set to 1 just before new_QPkt or new_QPos when AnzModel has already been raised but the
	/// array has not yet gained the new model row, so their copy loops stop at the old row count;
	/// both methods reset it to 0.
	/// </summary>
	public static int rdim_Model;
	/// <summary>
	/// Set by new_QPkt to 1 when it widened AnzQPkt, telling the following new_QPos that QPos_Array
	/// still has the old point width; new_QPos resets it to 0.
	/// </summary>
	public static int rdim_QPkt;
	private const int Size_QPktPos = 60;

	public static QPktPos_Class Daten_iQPos = new QPktPos_Class();

	// Quellmodele -------------------------
	private static ObjectSerializer FIO = new ObjectSerializer();

	/// <summary>
	/// Resets counts and cursors and leaves QModel_Array with just slot 0, which CopyArray keeps if
	/// the array already existed.
	/// </summary>
	public static void init_QModel_Array()
	{
		rdim_Model = 0;
		rdim_QPkt = 0;

		AnzModel = 0;
		i_Model = 0;
		QModel_Array = (QuellListe.QModel_Class[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QModel_Array, new QuellListe.QModel_Class[1]);
	}

	public static void kill_QModel_Array()
	{
		QModel_Array = null;
		AnzModel = 0;
	}

	/// <summary>
	/// Appends a model at AnzModel + 1 holding Daten_iModel, makes it current and gives it one
	/// point named Neue Quelle with one default position.
	/// </summary>
	public static void new_QModel()
	{
		Daten_iModel.m_AnzQPkt = 0;
		AnzModel += 1;
		QModel_Array = (QuellListe.QModel_Class[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QModel_Array, new QuellListe.QModel_Class[AnzModel + 1]);
		QModel_Array[AnzModel] = Daten_iModel;
		i_Model = AnzModel;

		// The model count is already one ahead of QPkt_Array, so new_QPkt must copy only the old
		// rows; e.g. going from 2 to 3 models it copies rows 1 and 2 into the new 4-row array.
		rdim_Model = 1;
		new_QPkt();
		Daten_iQPkt.m_name = "Neue Quelle";
		QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;

		// new_QPkt cleared the flag, but QPos_Array still lacks the new model row, so the flag is
		// set again for new_QPos.
		rdim_Model = 1;
		new_QPos();
	}

	/// <summary>
	/// Steps to the next model and to its first point and position; at the last model the cursors
	/// stay and the current records are only reloaded from the arrays.
	/// </summary>
	public static void jump_QModel()
	{
		if (i_Model < AnzModel)
		{
			i_Model += 1;
			i_QPkt = 1;
			i_QPos = 1;
		}

		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	/// <summary>
	/// Steps back one model in the same way, stopping at model 1.
	/// </summary>
	public static void jump_QModel_v()
	{
		if (i_Model > 1)
		{
			i_Model -= 1;
			i_QPkt = 1;
			i_QPos = 1;
		}

		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	// Aktuelles Quellmodell löschen
	public static void del_iQModel(ref int Nr)
	{
		// Removes model Nr. del_QPktnr indexes QPkt_Array with i_Model, so Nr is expected to be
		// the current model.
		int i, j, k;
		int a, b, c;

		// wenn mehr als ein Modell vorhanden:

		if (AnzModel > 1)
		{
			Daten_iModel = QModel_Array[Nr];

			// + QPktPosListen löschen
			a = Daten_iModel.m_AnzQPkt;
			// Each pass deletes the model's last point; del_QPktnr stops lowering the count at 1
			// and then resets that point, so after the loop the model holds one blank point.
			for (c = 1; c <= a; c++) // QPktListen löschen
			{
				k = Daten_iModel.m_AnzQPkt;
				del_QPktnr(ref k);
			}

			// neues Array in dem Listen aufeinander gerückt werden

			if (Nr < AnzModel)
			{

				// Daten in Array vor dem löschen aufrücken

				a = AnzModel;
				// Moves every later model one slot down together with its full point row and
				// position block, across the global widths AnzQPkt and AnzQPos; e.g. deleting
				// model 2 of 4 copies 3 to 2 and 4 to 3.
				for (c = Nr + 1; c <= a; c++) // QPktListen in alten Dateien aufrücken
				{
					k = AnzQPkt;
					for (b = 1; b <= k; b++) // QPktPosListen in alten Dateien aufrücken
					{
						j = AnzQPos;
						for (i = 1; i <= j; i++)
							QPos_Array[c - 1, b, i] = QPos_Array[c, b, i];
						QPkt_Array[c - 1, b] = QPkt_Array[c, b];
					} // for b
					QModel_Array[c - 1] = QModel_Array[c];
				} // for c

			} // If Nr < AnzModel

			// The cursor steps back one unless already at model 1; it is not taken from Nr.
			if (i_Model > 1)
				i_Model -= 1;

			AnzModel -= 1;
			// QModel_Array is one-dimensional, so CopyArray can shrink it directly, keeping slots
			// 0 to AnzModel.
			QModel_Array = (QuellListe.QModel_Class[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QModel_Array, new QuellListe.QModel_Class[AnzModel + 1]);

			// ein/aus-Listen setzen/Größen-Anpassung

			QPkt_tmpArray = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_tmpArray, new QuellListe.QPkt_Class[AnzModel + 1, AnzQPkt + 1]);
			QPktPos_tmpArray = (QuellListe.QPktPos_Class[,,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPktPos_tmpArray, new QuellListe.QPktPos_Class[AnzModel + 1, AnzQPkt + 1, AnzQPos + 1]);


			a = AnzModel;
			for (c = 1; c <= a; c++)
			{
				k = AnzQPkt;
				for (b = 1; b <= k; b++)
				{
					j = AnzQPos;
					for (i = 1; i <= j; i++)
						QPktPos_tmpArray[c, b, i] = QPos_Array[c, b, i];
					QPkt_tmpArray[c, b] = QPkt_Array[c, b];
				}
			}

			// Nulled first so the CopyArray calls below return fresh arrays of the smaller size
			// instead of trying to preserve the old shape.
			QPkt_Array = null;
			QPos_Array = null;

			QPkt_Array = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_Array, new QuellListe.QPkt_Class[AnzModel + 1, AnzQPkt + 1]);
			QPos_Array = (QuellListe.QPktPos_Class[,,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPos_Array, new QuellListe.QPktPos_Class[AnzModel + 1, AnzQPkt + 1, AnzQPos + 1]);

			a = AnzModel;
			for (c = 1; c <= a; c++)
			{
				j = AnzQPkt;
				for (b = 1; b <= j; b++)
				{
					k = AnzQPos;
					for (i = 1; i <= k; i++)
						QPos_Array[c, b, i] = QPktPos_tmpArray[c, b, i];
					QPkt_Array[c, b] = QPkt_tmpArray[c, b];
				}
			}

			QPkt_tmpArray = null;
			QPktPos_tmpArray = null;

			// Point and position cursors restart at the first entry of whichever model is now
			// current.
			i_QPkt = 1;
			i_QPos = 1;
		}
		else
		{
			// With only one model it is kept and reset: both data arrays are cleared without
			// changing their size, and new_QPkt and new_QPos give it a single default point and
			// position.
			i_Model = 1;
			Daten_iModel = QModel_Array[i_Model];
			Daten_iModel.m_AnzQPkt = 0;
			Array.Clear(QPkt_Array, 0, QPkt_Array.Length);
			Array.Clear(QPos_Array, 0, QPos_Array.Length);
			new_QPkt();
			Daten_iQPkt.m_name = "Neue Quelle";
			new_QPos();
			Daten_iModel.m_AnzQPkt = 1;
			Daten_iModel.m_name = "Neue Quelle";
			i_Model = 1;
			i_QPkt = 1;
			i_QPos = 1;
		}

		// Reload the current records from the cursors, which both branches above have set.
		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	// Save / Load ----------------------------------
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
	public static void save_QModel()
	{
		int ii;

		// Writes models 1 to AnzModel in order; their count goes separately to qmodat.dat, which
		// load_QModel reads first to know how many records to read back.
		FIO.Open(Settings.projektverzeichnis + "qmo.dat", System.IO.FileMode.Create);

		for (ii = 1; ii <= AnzModel; ii++)
		{
			{
				var withBlock = FIO;
				QuellListe.QModel_Class[] tempRefParam = QModel_Array;
				int tempRefParam2 = ii;
				object tempRefParam3 = tempRefParam[tempRefParam2];
				withBlock.WriteClass(ref tempRefParam3);
				tempRefParam[tempRefParam2] = (QuellListe.QModel_Class)tempRefParam3;
			}
		}
		FIO.Close();

		// Random mode opens an existing file without truncating it, so any old qmodat.dat is
		// deleted first; Dir returns an empty string when the file is absent.
		if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Microsoft.VisualBasic.FileSystem.Dir(Settings.projektverzeichnis + "qmodat.dat", Microsoft.VisualBasic.FileAttribute.Normal), "", false) != 0)
			Microsoft.VisualBasic.FileSystem.Kill(Settings.projektverzeichnis + "qmodat.dat");
		// Record length 4 holds one Integer, and AnzModel is stored as record 1.
		Microsoft.VisualBasic.FileSystem.FileOpen(1, Settings.projektverzeichnis + "qmodat.dat", Microsoft.VisualBasic.OpenMode.Random, Microsoft.VisualBasic.OpenAccess.Default, Microsoft.VisualBasic.OpenShare.Default, 4);
		Microsoft.VisualBasic.FileSystem.FilePut(1, AnzModel, 1L);
		Microsoft.VisualBasic.FileSystem.FileClose(new int[] {1});

	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
	public static void load_QModel()
	{
		int ii, i;
		// Cleared so that load_QPkt and load_QPos rebuild the widths from the loaded counts.
		AnzQPkt = 0;
		AnzQPos = 0;

		{
			Microsoft.VisualBasic.FileSystem.FileOpen(1, Settings.projektverzeichnis + "qmodat.dat", Microsoft.VisualBasic.OpenMode.Random, Microsoft.VisualBasic.OpenAccess.Default, Microsoft.VisualBasic.OpenShare.Default, 4);
			int tempLoad_i = default;
			// An empty qmodat.dat, including one just created because it was missing, holds no
			// model count, so one new model is created instead of reading qmo.dat.
			if (Microsoft.VisualBasic.FileSystem.EOF(1))
			{
				Microsoft.VisualBasic.FileSystem.FileClose(new int[] {1});
				tempLoad_i = 0;
				Daten_iModel.m_name = "Neues Modell";
				new_QModel(); // nötig für den Fall, dass zwar qmo.dat, aber nicht qmodat.dat vorhanden ist (Knoten für Modelle in Explorer muss vorhanden sein!)
				return;
			}
			Microsoft.VisualBasic.FileSystem.FileGet(1, ref tempLoad_i, 1L);
			Microsoft.VisualBasic.FileSystem.FileClose(new int[] {1});
			i = tempLoad_i;

		}
		AnzModel = i;
		// Slot 0 stays unused; records are read back in the order save_QModel wrote them.
		QModel_Array = new QuellListe.QModel_Class[i + 1];

		FIO.Open(Settings.projektverzeichnis + "qmo.dat", System.IO.FileMode.Open);
		for (ii = 1; ii <= i; ii++)
		{
			Daten_iModel = new QuellListe.QModel_Class();
			{
				var withBlock = FIO;
				object tempRefParam = Daten_iModel;
				withBlock.ReadClass(ref tempRefParam);
				Daten_iModel = (QuellListe.QModel_Class)tempRefParam;
			}


			QModel_Array[ii] = Daten_iModel;

		}
		FIO.Close();
	}

	// Quellpunkte -----------------------------------
	public static void init_QPktArray()
	{
		// Leaves a [1,1] array holding only the unused slot [0,0]; nulling first makes CopyArray
		// return the new array as it is.
		AnzQPkt = 0;
		i_QPkt = 0;
		QPkt_Array = null;
		QPkt_Array = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_Array, new QuellListe.QPkt_Class[1, 1]);
	}

	public static void kill_QPktArray()
	{
		QPkt_Array = null;
		AnzQPkt = 0;
	}

	/// <summary>
	/// Field-by-field copy, so the new point is a separate object that can be edited without
	/// changing the point it came from.
	/// </summary>
	private static QPkt_Class copy_QPkt(QPkt_Class src)
	{
		QPkt_Class dd = new QPkt_Class();
		dd.m_name = src.m_name;
		dd.m_nom_akt = src.m_nom_akt;
		dd.m_Kenn_Dl = src.m_Kenn_Dl;
		dd.m_energie = src.m_energie;
		dd.m_AnzQPos = src.m_AnzQPos;
		return dd;
	}

	// Neuer QPkt am Ende der Liste i_QPkt bestimmt die Einfügeposition
	public static void new_QPkt()
	{
		// Appends a point at m_AnzQPkt + 1 of the current model and makes it current. If the model
		// already had points, the new one copies the previously current point with its position
		// count set to 0; a first point gets empty defaults. No position is added, so callers
		// follow with new_QPos.
		QuellListe.QPkt_Class dd = new QuellListe.QPkt_Class();
		int a, b, c, n;
		int d = 0;

		int alt_QPkt = i_QPkt;
		Daten_iModel.m_AnzQPkt += 1;
		QModel_Array[i_Model] = Daten_iModel;
		i_QPkt = Daten_iModel.m_AnzQPkt;

		if (i_QPkt > 1)
		{
			dd = copy_QPkt(QPkt_Array[i_Model, alt_QPkt]);
			dd.m_AnzQPos = 0;
		}
		else
		{
			dd.m_name = "";
			dd.m_energie = 1;
			dd.m_Kenn_Dl = 0f;
			dd.m_nom_akt = 0f;
			dd.m_AnzQPos = 0;
		}

		// d = 1 records that the width AnzQPkt grew with this point; the copy loops then use the
		// old width AnzQPkt - d, and rdim_QPkt hands the same fact to new_QPos.
		if (Daten_iModel.m_AnzQPkt > AnzQPkt)
		{
			d = 1;
			AnzQPkt += 1;
		}

		// The scratch array has the old shape, with rdim_Model removing a model row counted but
		// not yet allocated; e.g. 3 models, rdim_Model 0 and AnzQPkt going 4 to 5 save rows 1-3,
		// columns 1-4, and the new array is 4 by 6.
		QPkt_tmpArray = new QuellListe.QPkt_Class[AnzModel - rdim_Model + 1, AnzQPkt - d + 1];
		a = AnzModel - rdim_Model;
		for (b = 1; b <= a; b++)
		{
			n = AnzQPkt - d;
			for (c = 1; c <= n; c++)
				QPkt_tmpArray[b, c] = QPkt_Array[b, c];
		}

		// Nulling first makes CopyArray return the empty resized array; the old contents come back
		// from the scratch copy below.
		QPkt_Array = null;
		QPkt_Array = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_Array, new QuellListe.QPkt_Class[AnzModel + 1, AnzQPkt + 1]);

		a = AnzModel - rdim_Model;
		for (b = 1; b <= a; b++)
		{
			n = AnzQPkt - d;
			for (c = 1; c <= n; c++)
				QPkt_Array[b, c] = QPkt_tmpArray[b, c];
		}

		QPkt_tmpArray = null;

		QPkt_Array[i_Model, i_QPkt] = dd;
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];

		rdim_Model = 0;
		rdim_QPkt = d;
	}

	// Array bei Bedarf um einen Punkt erweitern mit Einfügung
	public static void einf_QPkt()
	{
		// Inserts a point at the current cursor: it appends a copy of the current point like
		// new_QPkt and gives it a position via new_QPos, then shifts points and their position
		// rows up by one from the cursor onward and puts the copy, with one fresh position, into
		// the freed slot.
		QuellListe.QPkt_Class dd = new QuellListe.QPkt_Class()
			;
		int a, b, c, d, n;

		int alt_QPkt = i_QPkt;
		d = 0;

		Daten_iModel.m_AnzQPkt += 1;
		QModel_Array[i_Model] = Daten_iModel;
		i_QPkt = Daten_iModel.m_AnzQPkt;

		if (i_QPkt > 1)
		{
			dd = copy_QPkt(QPkt_Array[i_Model, alt_QPkt]);
			dd.m_AnzQPos = 0;
		}
		else
		{
			dd.m_name = "";
			dd.m_energie = 1;
			dd.m_Kenn_Dl = 0f;
			dd.m_nom_akt = 0f;
			dd.m_AnzQPos = 0;
		}

		if (Daten_iModel.m_AnzQPkt > AnzQPkt)
		{
			d = 1;
			AnzQPkt += 1;
		}

		QPkt_tmpArray = new QuellListe.QPkt_Class[AnzModel - rdim_Model + 1, AnzQPkt - d + 1];
		{
			a = AnzModel - rdim_Model;
			for (b = 1; b <= a; b++)
			{
				n = AnzQPkt - d;
				for (c = 1; c <= n; c++)
					QPkt_tmpArray[b, c] = QPkt_Array[b, c];
			}
		}

		QPkt_Array = null;
		QPkt_Array = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_Array, new QuellListe.QPkt_Class[AnzModel + 1, AnzQPkt + 1]);
		{
			a = AnzModel - rdim_Model;
			for (b = 1; b <= a; b++)
			{
				n = AnzQPkt - d;
				for (c = 1; c <= n; c++)
					QPkt_Array[b, c] = QPkt_tmpArray[b, c];
			}
		}
		QPkt_tmpArray = null;

		i_QPkt = Daten_iModel.m_AnzQPkt;
		QPkt_Array[i_Model, i_QPkt] = dd;
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];

		rdim_Model = 0;
		rdim_QPkt = d;
		// Gives the appended last slot its position and widens QPos_Array if needed before the
		// shift below.
		new_QPos();

		// Array hinunterschalten bis
		{
			// E.g. with 3 points and the cursor at 2 the count is now 4; slot 3 moves to 4 and
			// slot 2 to 3, freeing slot 2.
			a = Daten_iModel.m_AnzQPkt - 1;
			for (b = a; b >= alt_QPkt; b += -1)
				QPkt_Array[i_Model, b + 1] = QPkt_Array[i_Model, b];
		}
		{
			// Position rows move with their points across the full width AnzQPos; d is reused here
			// as a loop counter.
			c = Daten_iModel.m_AnzQPkt - 1;
			for (d = c; d >= alt_QPkt; d += -1)
			{
				int tempForVar = AnzQPos;
				for (a = 1; a <= tempForVar; a++)
					QPos_Array[i_Model, d + 1, a] = QPos_Array[i_Model, d, a];
			}
		}

		i_QPkt = alt_QPkt;
		// After the shift the freed row and the next one refer to the same position objects; only
		// the freed row's references are removed, so the moved point keeps its positions.
		for (a = 1; a <= AnzQPos; a++)
			QPos_Array[i_Model, i_QPkt, a] = null;
		dd.m_AnzQPos = 0;
		QPkt_Array[i_Model, i_QPkt] = dd;
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		new_QPos();
	}

	public static void jump_QPktnr()
	{
		// Stores the current records back before moving, so a record replaced in Daten_iQPkt or
		// Daten_iQPos stays in the arrays.
		QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;
		QPos_Array[i_Model, i_QPkt, i_QPos] = Daten_iQPos;

		// The bound is the current model's own point count, not the array width AnzQPkt.
		if (i_QPkt < QModel_Array[i_Model].m_AnzQPkt)
		{
			i_QPkt += 1;
			Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
			i_QPos = 1;
			Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
		}
	}

	public static void jump_QPkt_v()
	{
		QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;
		QPos_Array[i_Model, i_QPkt, i_QPos] = Daten_iQPos;

		if (i_QPkt > 1)
		{
			i_QPkt -= 1;
			Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
			i_QPos = 1;
			Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
		}
	}

	// aktuellen Punkt Nr. löschen
	public static void del_QPktnr(ref int Nr)
	{
		int ID;
		int q, a, b;

		// wenn mehr als ein Punkt vorhanden:

		// Zelle n in Punktliste löschen, die Zellen darunter hochschieben!!

		if (Daten_iModel.m_AnzQPkt > 1)
		{
			// The point to delete is made current first, because del_QPosNr below works on i_QPkt
			// and Daten_iQPkt.
			i_QPkt = Nr;
			Daten_iQPkt = QPkt_Array[i_Model, Nr];

			// lösche alle darin befindlichen Positionen
			a = Daten_iQPkt.m_AnzQPos;

			// Each pass deletes the last position; del_QPosNr stops at one and resets it, so the
			// point ends with a single default position before it is removed.
			for (b = 1; b <= a; b++)
			{
				q = Daten_iQPkt.m_AnzQPos;
				del_QPosNr(ref q);
			}

			// Position rows after Nr move down one across the global widths AnzQPkt and AnzQPos,
			// not just this model's counts.
			if (Nr < AnzQPkt)
			{
				ID = AnzQPkt;

				// Löschen und Liste hochziehen

				q = ID;
				for (b = (Nr + 1); b <= q; b++)
				{
					{
						var tempForVar = AnzQPos;
						for (a = 1; a <= tempForVar; a++)
							QPos_Array[i_Model, b - 1, a] = QPos_Array[i_Model, b, a];
					}
				}

			}

			// Point records after Nr move down one slot; the old last slot keeps its reference but
			// lies beyond the new count.
			if (Daten_iModel.m_AnzQPkt != Nr)
			{
				ID = Nr + 1;
				q = Daten_iModel.m_AnzQPkt;
				for (a = ID; a <= q; a++)
					QPkt_Array[i_Model, a - 1] = QPkt_Array[i_Model, a];
			}

			Daten_iModel.m_AnzQPkt = Daten_iModel.m_AnzQPkt - 1;

			// The cursor steps back from Nr by one unless Nr is 1; e.g. deleting point 3 of 4
			// leaves point 2 current.
			if (i_QPkt > 1)
				i_QPkt = i_QPkt - 1;
			// ansonsten bleibt eh einzige vorhandene Position ausgeliefert
			Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		}
		else
		{
			// The only point is kept and its fields reset in place; its position count becomes 0
			// while its entries remain in QPos_Array.
			QPkt_Array[i_Model, Nr].m_name = "Neue Quelle";
			QPkt_Array[i_Model, Nr].m_energie = 1;
			QPkt_Array[i_Model, Nr].m_Kenn_Dl = 0f;
			QPkt_Array[i_Model, Nr].m_nom_akt = 0f;
			QPkt_Array[i_Model, Nr].m_AnzQPos = 0;

			i_QPkt = 1;
			Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		}

		i_QPos = 1;

		QModel_Array[i_Model] = Daten_iModel;
		QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;
		Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	// --------------------------------------------------
	// Save / Load

	public static void save_QPkt()
	{
		int ii, nn;

		// Writes only used points, model by model and point by point; load_QPkt splits the stream
		// using this order and the m_AnzQPkt counts from qmo.dat.
		FIO.Open(Settings.projektverzeichnis + "que.dat", System.IO.FileMode.Create);

		{
			int anzModel = AnzModel;
			for (ii = 1; ii <= anzModel; ii++)
			{
				var tempForVar = QModel_Array[ii].m_AnzQPkt;
				for (nn = 1; nn <= tempForVar; nn++)
				{
					{
						var withBlock = FIO;
						QuellListe.QPkt_Class[,] argArray = QPkt_Array;
						int index = ii;
						int index2 = nn;
						object obj = argArray[index, index2];
						withBlock.WriteClass(ref obj);
						argArray[index, index2] = (QuellListe.QPkt_Class)obj;
					}
				}
			}
		}
		FIO.Close();
	}

	public static void load_QPkt()
	{
		int ii, nn;

		FIO.Open(Settings.projektverzeichnis + "que.dat", System.IO.FileMode.Open);
		if (!FIO.EOF())
		{
			// nötig, weil vorher immer von vorne ausgelesen wird FileGet(1,d1, 1)
			// nur, wenn vorab error durch "Open" -> clear_project ohne vorher existenter gespeicherter datein

			QPkt_Array = null;
			// Starts with one point column; AnzQPkt must be 0 on entry, as load_QModel leaves it.
			QPkt_Array = new QuellListe.QPkt_Class[AnzModel + 1, 2];
			// AnzModel aus qmodat, deshalb viel ReDim Preserve bei Eingabe bzw Auslesen

			{
				int anzModel = AnzModel;
				for (ii = 1; ii <= anzModel; ii++)
				{
					if (QModel_Array[ii].m_AnzQPkt != 0)
					{
						// Widens only the last dimension, as CopyArray requires, whenever a model
						// has more points than any before it, keeping the points already read.
						if (QModel_Array[ii].m_AnzQPkt > AnzQPkt)
						{
							AnzQPkt = QModel_Array[ii].m_AnzQPkt;
							QPkt_Array = (QuellListe.QPkt_Class[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPkt_Array, new QuellListe.QPkt_Class[AnzModel + 1, AnzQPkt + 1]);
						}

						var tempForVar = QModel_Array[ii].m_AnzQPkt;
						for (nn = 1; nn <= tempForVar; nn++)
						{
							i_QPkt = nn;

							Daten_iQPkt = new QuellListe.QPkt_Class();
							{
								var withBlock = FIO;
								object tempRefParam = Daten_iQPkt;
								withBlock.ReadClass(ref tempRefParam);
								Daten_iQPkt = (QuellListe.QPkt_Class)tempRefParam;
							}


							QPkt_Array[ii, nn] = Daten_iQPkt;

						}
					}
				}
			}
		}
		// The cursors return to the first point of the first model whether or not anything was
		// read.
		FIO.Close();
		i_Model = 1;
		i_QPkt = 1;
		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
	}


	// Punkt-Positions-Liste für QPkt ------------------
	public static void init_QPktPosArray()
	{
		// Leaves a [1,1,1] array with only the unused slot [0,0,0].
		AnzQPos = 0;
		i_QPos = 0;
		QPos_Array = null;
		QPos_Array = (QuellListe.QPktPos_Class[,,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPos_Array, new QuellListe.QPktPos_Class[1, 1, 1]);
	}

	public static void kill_QPktPosArray()
	{
		QPos_Array = null;
		AnzQPos = 0;
	}

	// Neues Punkt-Pos am Ende der Liste i_QPos bestimmt
	// die Einfügeposition
	public static void new_QPos()
	{
		int a, b, c, e;
		int d = 0;

		// Appends a default position to the current point, makes it current and widens
		// QPos_Array's third dimension when this point now has more positions than any other.
		Daten_iQPkt.m_AnzQPos += 1;
		i_QPos = Daten_iQPkt.m_AnzQPos;
		QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;

		// Einzelfälle, die neu angelegt werden!!

		Daten_iQPos = new QuellListe.QPktPos_Class();
		Daten_iQPos.m_pos = "Neue Position";
		Daten_iQPos.m_eff = 0f;
		Daten_iQPos.m_effAkt = 0f;
		Daten_iQPos.m_Fak_HWZ = 1f;
		Daten_iQPos.m_Fak_eff = 1f;
		Daten_iQPos.m_maAkt = 0f;
		Daten_iQPos.m_Fak_appl = 1f;
		Daten_iQPos.m_Zeit = 0f;
		Daten_iQPos.m_x = 0f;
		Daten_iQPos.m_y = 0f;
		Daten_iQPos.m_z = 0f;

		// maximale Positionsanzahl im ganzen System feststellen
		if (i_QPos > AnzQPos)
		{
			d = 1;
			AnzQPos += 1;
		}

		// Scratch array with the old shape: the rdim flags drop a model row or point column
		// counted but not yet allocated, and d drops the new position column; e.g. 2 models,
		// AnzQPkt 3 and AnzQPos going 2 to 3 copy [1-2, 1-3, 1-2] into a new 3 by 4 by 4 array.
		QPktPos_tmpArray = new QuellListe.QPktPos_Class[AnzModel - rdim_Model + 1, AnzQPkt - rdim_QPkt + 1, AnzQPos - d + 1]; // QPktPos-Array-Zwischenspeicher
		{
			a = AnzModel - rdim_Model;
			for (b = 1; b <= a; b++)
			{
				int anzPkt = AnzQPkt - rdim_QPkt;
				for (c = 1; c <= anzPkt; c++)
				{
					int anzPos = AnzQPos - d;
					for (e = 1; e <= anzPos; e++)
						QPktPos_tmpArray[b, c, e] = QPos_Array[b, c, e];
				}
			}
		}


		QPos_Array = null;
		QPos_Array = (QuellListe.QPktPos_Class[,,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPos_Array, new QuellListe.QPktPos_Class[AnzModel + 1, AnzQPkt + 1, AnzQPos + 1]);
		{
			a = AnzModel - rdim_Model;
			for (b = 1; b <= a; b++)
			{
				int anzPkt = AnzQPkt - rdim_QPkt;
				for (c = 1; c <= anzPkt; c++)
				{
					int anzPos = AnzQPos - d;
					for (e = 1; e <= anzPos; e++)
						QPos_Array[b, c, e] = QPktPos_tmpArray[b, c, e];
				}

			}
		}

		QPktPos_tmpArray = null;
		QPos_Array[i_Model, i_QPkt, i_QPos] = Daten_iQPos;

		// Both flags are cleared, so callers must set them again right before each call.
		rdim_Model = 0;
		rdim_QPkt = 0;
	}

	// aktuelle Positionsnr anspringen
	public static void jump_QPosNr()
	{
		// Moves only within the current point's positions and does not store Daten_iQPos back
		// first.
		if (i_QPos < Daten_iQPkt.m_AnzQPos)
		{
			i_QPos += 1;
			Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
		}
	}

	public static void jump_QPos_v()
	{
		if (i_QPos > 1)
		{
			i_QPos -= 1;
			Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
		}
	}

	// Save / Load

	public static void save_QPos()
	{
		int ii, nn, ee;

		// Writes used positions in model, point, position order, the order load_QPos reads them
		// back.
		FIO.Open(Settings.projektverzeichnis + "qpo.dat", System.IO.FileMode.Create);

		{
			int anzModel = AnzModel;
			for (ii = 1; ii <= anzModel; ii++)
			{
				var tempForVar = QModel_Array[ii].m_AnzQPkt;
				for (nn = 1; nn <= tempForVar; nn++)
				{
					{
						var tempForVar2 = QPkt_Array[ii, nn].m_AnzQPos;
						for (ee = 1; ee <= tempForVar2; ee++)
						{
							{
								var withBlock = FIO;
								QuellListe.QPktPos_Class[,,] argArray = QPos_Array;
								int index = ii;
								int index2 = nn;
								int index3 = ee;
								object obj = argArray[index, index2, index3];
								withBlock.WriteClass(ref obj);
								argArray[index, index2, index3] = (QuellListe.QPktPos_Class)obj;
							}
						}
					}
				}
			}
		}

		FIO.Close();
	}

	public static void load_QPos()
	{
		int ii, nn, ee;

		FIO.Open(Settings.projektverzeichnis + "qpo.dat", System.IO.FileMode.Open);
		if (!FIO.EOF())
		{
			// nötig, weil vorher immer von vorne ausgelesen wird FileGet(1,d1, 1)
			// nur, wenn vorab error durch "Open" -> clear_project ohne vorher existenter gespeicherter datein

			AnzQPos = 0;
			QPos_Array = null;
			// Sized with AnzQPkt from load_QPkt and one position column, then widened in the last
			// dimension only as larger position counts appear; point records must already be
			// loaded.
			QPos_Array = new QuellListe.QPktPos_Class[AnzModel + 1, AnzQPkt + 1, 2];

			{
				int anzModel = AnzModel;
				for (ii = 1; ii <= anzModel; ii++)
				{
					var tempForVar = QModel_Array[ii].m_AnzQPkt;
					for (nn = 1; nn <= tempForVar; nn++)
					{
						if (QPkt_Array[ii, nn].m_AnzQPos != 0)
						{
							if (QPkt_Array[ii, nn].m_AnzQPos > AnzQPos)
							{
								AnzQPos = QPkt_Array[ii, nn].m_AnzQPos;
								QPos_Array = (QuellListe.QPktPos_Class[,,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(QPos_Array, new QuellListe.QPktPos_Class[AnzModel + 1, AnzQPkt + 1, AnzQPos + 1]);
							}

							var tempForVar2 = QPkt_Array[ii, nn].m_AnzQPos;
							for (ee = 1; ee <= tempForVar2; ee++)
							{
								i_QPos = ee;

								Daten_iQPos = new QuellListe.QPktPos_Class();
								{
									var withBlock = FIO;
									object tempRefParam = Daten_iQPos;
									withBlock.ReadClass(ref tempRefParam);
									Daten_iQPos = (QuellListe.QPktPos_Class)tempRefParam;
								}

								QPos_Array[ii, nn, ee] = Daten_iQPos;

							}
						}
					}
				}
			}
		}

		FIO.Close();
		// Cursors and current records are reset to the first position of the first point of the
		// first model.
		i_Model = 1;
		i_QPkt = 1;
		i_QPos = 1;
		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
			Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	// aktuellen Punktposition löschen
	public static void del_QPosNr(ref int Nr)
	{
		// A point keeps at least one position: with one left, the current record is reset to
		// defaults and stored at index 1; with none, nothing changes but the reload at the end.
		int i;

		// Positionsliste des Punktes: wenn mehr als eine Position vorhanden,
		// die hinteren nach vorne ziehen.

		if (Daten_iQPkt.m_AnzQPos > 1)
		{
			// Later positions move down one; e.g. count 3 and Nr 1 copy 2 to 1 and 3 to 2, then
			// the count becomes 2, while the old last slot keeps its reference beyond the count.
			if (Daten_iQPkt.m_AnzQPos != Nr)
			{
				int start = Nr + 1;
				{
					int ende = Daten_iQPkt.m_AnzQPos;
					for (i = start; i <= ende; i++)
						QPos_Array[i_Model, i_QPkt, i - 1] = QPos_Array[i_Model, i_QPkt, i];
				}
			}

			Daten_iQPkt.m_AnzQPos = Daten_iQPkt.m_AnzQPos - 1;
			QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;

			// The cursor steps back by one whichever Nr was removed.
			if (i_QPos > 1)
				i_QPos = i_QPos - 1;
		}
		else
			if (Daten_iQPkt.m_AnzQPos == 1)
		{
			Daten_iQPos.m_pos = "Neue Position";
			Daten_iQPos.m_eff = 0f;
			Daten_iQPos.m_effAkt = 0f;
			Daten_iQPos.m_Fak_HWZ = 1f;
			Daten_iQPos.m_Fak_eff = 1f;
			Daten_iQPos.m_maAkt = 0f;
			Daten_iQPos.m_Fak_appl = 1f;
			Daten_iQPos.m_Zeit = 0f;
			Daten_iQPos.m_x = 0f;
			Daten_iQPos.m_y = 0f;
			Daten_iQPos.m_z = 0f;

			QPos_Array[i_Model, i_QPkt, 1] = Daten_iQPos;
			i_QPos = 1;
			QPkt_Array[i_Model, i_QPkt] = Daten_iQPkt;
		}

		// Reload all three current records from the cursors, since the branches above may have
		// changed them.
		Daten_iModel = QModel_Array[i_Model];
		Daten_iQPkt = QPkt_Array[i_Model, i_QPkt];
		Daten_iQPos = QPos_Array[i_Model, i_QPkt, i_QPos];
	}

	} //QuellListe

}
