/*
 * Declares data holders for named points and sources with timed 3D positions, nuclides, materials
 * and nested components, plus nested lookup tables of RPSF objects. Material rescales a thickness
 * by the ratio of its density to that of a referenced material. RPSFContainer finds an RPSF first
 * by nuclide, then by material, using either name keys or object keys in a separate dictionary. It
 * then hands the thickness on to that RPSF, which passes it to its material's thickness
 * correction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows;

namespace GalleTra
{
    public class GrenzwertZeitraum
    {
        private Int32 bruttoStunden;
        private Int32 nettoStunden;
        private Double grenzwert;
    }

    public class Grenzwert
    {
        private string name;
        private GrenzwertZeitraum[] grenzwerte;
    }

    public class APktPosition
    {
        private string name;
        private Double zeit;
        private Point3D position;
    }

    public class Aufpunkt
    {
        private string name;
        private Grenzwert grenzwert;
        /// <summary>
        /// Each entry pairs a time with a 3D position, so one point can carry a series of
        /// positions.
        /// </summary>
        private APktPosition[]  position;
    }

    public class Quelle
    {
        private string name;
        private QPktPosition[] position;
    }

    public class QPktPosition
    {
        private string name;
        private Nuklid nuklid;
        private Double zeit;
        private Point3D position;
    }

    public class Material
    { 
        /// <summary>
        /// Left null by the constructor, in which case korr_Dicke uses a factor of 1 and returns
        /// the thickness unchanged.
        /// </summary>
        private Material Ref_Material;
        private string  name;
        private Double dichte;

        public Material()
        {
            Ref_Material = null;
        }

        public Double korr_Dicke(ref Double dicke)
        {
            Double dickeKorr, fakKorr = 1;

            if(Ref_Material!=null)
            {
                // Example: density 7.8 and reference density 2.6 give a factor of 3, so a
                // thickness of 10 becomes 30; a reference density of 0 gives an infinite or NaN
                // factor under double division.
                fakKorr = (dichte / Ref_Material.getDichte());
            }

            dickeKorr = dicke * fakKorr;
            return dickeKorr;
        }

        public Double getDichte()
        {
            return dichte;
        }
    }

    public class Nuklid
    {
        private string name;
        private Double h10;
    }

    public class RPSFContainer
    {
         private Dictionary < string , Dictionary <string, RPSF> > rpsfCollection;
         /// <summary>
         /// Nuklid and Material do not override Equals or GetHashCode, so these keys match by
         /// instance, not by name.
         /// </summary>
         private Dictionary <Nuklid , Dictionary<Material, RPSF> > rpsfByObjectCollection;

         private Dictionary< string, Nuklid> nuklidCollection;
         private Dictionary< string, Material> materialCollection;

         public Double getFN (ref string nuklid, ref string material, ref Double dicke)             
         {
              
             // Both indexers throw KeyNotFoundException if the nuclide or the material is not
             // present.
             Double fn = rpsfCollection [nuklid] [material].getFN(ref dicke);
             return fn;
         }

         public Double getFN (ref Nuklid nuklid, ref Material material, ref Double dicke )
         {
              
             Double fn = rpsfByObjectCollection[nuklid][material].getFN(ref dicke);
             return fn;
         }

         public Dictionary <string, RPSF>  getFNTableOfNuklid ( ref string nuklid )
         {
             // Returns the stored inner dictionary itself, so a caller's changes to it alter the
             // container.
             Dictionary <string, RPSF> tbl =  rpsfCollection[nuklid];
             return tbl;
         }

         public Dictionary <Material, RPSF>  getFNTableOfNuklid ( ref Nuklid nuklid )
         {
            Dictionary <Material, RPSF> tbl =  rpsfByObjectCollection[nuklid];
             return tbl;
         }
    }        
    
    public class RPSF
    {
        private Nuklid nuklid;
        private Material material;

        private SortedList <Double, Double> rpsf;
        public Double getFN(ref Double dicke )
        {
            
            // Throws NullReferenceException if material is null.
            material.korr_Dicke(ref dicke);
            
            Double fn,dickeKorr = 0;
            fn = dickeKorr;
            
            return fn;
        }

    }

    public class Bauteil
    {
        private string name;
        /// <summary>
        /// Child components make Bauteil a tree, each node with its own material and geometry.
        /// </summary>
        private Bauteil[] unterBauteil;
        private Material material;

        private Point3D position;
        private Point3D ausdehnung;

        private Point3D abschirmAusdehnung;
        private Rotation3D rotation;
    }
}
