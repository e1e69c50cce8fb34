/*
 * Caches MogreNewt material IDs by name, and material pairs by the two IDs they join. Each one is
 * created on the first request, and later requests return the same object. MaterialTypes overloads
 * use the enum's name, so an enum value and the matching string share one entry. Lookups through
 * GetMaterialID register a missing material, while GetMaterialPair throws for an unknown pair.
 */
using System;
using System.Collections.Generic;
using MogreNewt;

namespace IxmeRen {
    public class MaterialIDManager {
        Dictionary<string, MaterialID> materials = new Dictionary<string,MaterialID>();
        Dictionary<CEPair<MaterialID>, MaterialPair> materialPairs = new Dictionary<CEPair<MaterialID>,MaterialPair>();
        World world;

        public MaterialIDManager(World world) {
            this.world = world;
        }

        /// <summary>
        /// Only the caches are emptied; later requests create new IDs and pairs in the world.
        /// </summary>
        public void Reset() {
            materials.Clear();
            materialPairs.Clear();
        }

        public MaterialID AddNewID(MaterialTypes type) {
            return AddNewID(type.ToString());
        }

        /// <summary>
        /// A repeated name returns the cached ID, so this doubles as get-or-create.
        /// </summary>
        public MaterialID AddNewID(string name) {
            if (materials.ContainsKey(name))
                return materials[name];
            MaterialID material = new MaterialID(world);
            materials.Add(name, material);
            return material;
        }

        public MaterialPair AddNewPair(string type1, string type2) {
            return AddNewPair(GetMaterialID(type1), GetMaterialID(type2));
        }
        public MaterialPair AddNewPair(MaterialTypes type1, string type2) {
            return AddNewPair(GetMaterialID(type1), GetMaterialID(type2));
        }
        public MaterialPair AddNewPair(MaterialTypes type1, MaterialTypes type2) {
            return AddNewPair(GetMaterialID(type1), GetMaterialID(type2));
        }
        public MaterialPair AddNewPair(MaterialTypes type1, MaterialID mat2) {
            return AddNewPair(GetMaterialID(type1), mat2);
        }
        public MaterialPair AddNewPair(string type1, MaterialID mat2) {
            return AddNewPair(GetMaterialID(type1), mat2);
        }
        /// <summary>
        /// Returns the cached pair for these two IDs if present, so each key creates a pair in the
        /// world only once.
        /// </summary>
        public MaterialPair AddNewPair(MaterialID mat1, MaterialID mat2) {
            CEPair<MaterialID> pair = new CEPair<MaterialID>(mat1, mat2);
            if (materialPairs.ContainsKey(pair))
                return materialPairs[pair];
            MaterialPair materialPair = new MaterialPair(world, mat1, mat2);
            materialPairs.Add(pair, materialPair);
            return materialPair;
        }

        public MaterialID DefaultMaterialID {
            get { return world.DefaultMaterialID; }
        }

        public MaterialID GetMaterialID(MaterialTypes type) {
            return GetMaterialID(type.ToString());
        }

        /// <summary>
        /// Same result as AddNewID(name); a missing name is created rather than reported.
        /// </summary>
        public MaterialID GetMaterialID(string name) {
            if (materials.ContainsKey(name))
                return materials[name];
            return AddNewID(name);
        }

        public bool ContainsMaterialID(string name) {
            return materials.ContainsKey(name);
        }

        /// <summary>
        /// Checking by type registers either material if it was not yet known, through
        /// GetMaterialID.
        /// </summary>
        public bool ContainsMaterialPair(MaterialTypes mat1, MaterialTypes mat2) {
            return ContainsMaterialPair(GetMaterialID(mat1), GetMaterialID(mat2));
        }

        public bool ContainsMaterialPair(MaterialTypes mat1, MaterialID mat2) {
            return ContainsMaterialPair(GetMaterialID(mat1), mat2);
        }

        public bool ContainsMaterialPair(MaterialID mat1, MaterialID mat2) {
            CEPair<MaterialID> pair = new CEPair<MaterialID>(mat1, mat2);
            return materialPairs.ContainsKey(pair);
        }

        /// <summary>
        /// Unlike AddNewPair, this never creates a pair; a missing pair throws.
        /// </summary>
        public MaterialPair GetMaterialPair(MaterialID mat1, MaterialID mat2) {
            CEPair<MaterialID> pair = new CEPair<MaterialID>(mat1, mat2);
            if(materialPairs.ContainsKey(pair)) 
                return materialPairs[pair];
            throw new Exception("Material pair not exist: {" + mat1 + ", " + mat2 + "}");
        }

        /// <summary>
        /// Pairs mat with every registered ID except itself and those in matList, creating missing
        /// pairs and reusing existing ones. Example: with A, B, C and D registered, mat A and
        /// matList {C} give (A, B) and (A, D). Only IDs registered at call time are paired.
        /// </summary>
        public List<MaterialPair> AddAllPairsWithID(MaterialID mat, params MaterialID[] matList) {
            List<MaterialPair> pairList = new List<MaterialPair>();
            bool flag;

            foreach (MaterialID mat2 in materials.Values) {
                flag = false;

                foreach (MaterialID material in matList) {
                    if (material == mat2) {
                        flag = true;
                        break;
                    }
                }

                if (!flag) {
                    if (mat != mat2) {
                        pairList.Add(AddNewPair(mat,mat2));
                    }
                }
            }

            return pairList;
        }
    }
}
