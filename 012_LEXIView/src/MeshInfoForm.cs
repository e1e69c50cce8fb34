/*
 * Shows a tree of details about the mesh the main form has loaded, inside a dockable panel. The
 * constructor subscribes to the main form's MeshLoadedEvent. On each event, OnMeshLoaded finds the
 * loaded entity through the Ogre root and rebuilds the tree with four sections: the shared vertex
 * declaration, the materials broken down to techniques, passes, GPU programs and texture units,
 * per-submesh geometry, and the bounds. It then attaches a context menu to every node that has
 * children. The menu's two items expand or collapse the whole subtree of whichever node a mouse
 * press last selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI;
using Mogre;

//---------------------------------------------------------------------------

namespace LEXIView
{
    //---------------------------------------------------------------------------

    public class MeshInfoForm : DockContent
    {

        //---------------------------------------------------------------------------

        public MeshInfoForm(MainForm mainForm)
        {
            // The main form is stored before anything else, because OnMeshLoaded later calls back
            // into it for cube texture names.
            m_MainForm = mainForm;

            // The designer setup has to run before the event is hooked, since the handler writes
            // into m_TreeView and m_MeshInfoContextMenuStrip, which are created here.
            InitializeComponent();

            // From this point the panel rebuilds its tree each time the main form raises
            // MeshLoadedEvent.
            m_MainForm.MeshLoadedEvent += new System.EventHandler(this.OnMeshLoaded);
        }

        /// <summary>
        /// Write-only. It must be assigned before the first MeshLoadedEvent arrives, because
        /// OnMeshLoaded dereferences m_OgreRoot without a check.
        /// </summary>
        public Mogre.Root OgreRoot
        {
            set { m_OgreRoot = value; }
        }

        /// <summary>
        /// Rebuilds the whole tree for the current mesh. It works from fixed names, so it only
        /// finds a scene manager called "SceneManager" holding an entity called "LoadedMesh".
        /// </summary>
        private void OnMeshLoaded(object sender, EventArgs e)
        {
            SceneManager scnMan = m_OgreRoot.GetSceneManager("SceneManager");
            Entity loadedEntity = scnMan.GetEntity("LoadedMesh");

            // Clearing first makes each load replace the previous mesh's tree instead of adding
            // another root beside it.
            m_TreeView.Nodes.Clear();
            TreeNode rootNode = m_TreeView.Nodes.Add(loadedEntity.GetMesh().Name);

            {
                // write general vertex declaration
                VertexData sharedVertexData = loadedEntity.GetMesh().sharedVertexData;
                // The section appears only when the mesh has shared vertex data, so a mesh whose
                // submeshes all carry their own vertices has no "Shared Vertex Declaration" node.
                if (sharedVertexData != null)
                {
                    TreeNode vertexDeclNode = rootNode.Nodes.Add("Shared Vertex Declaration:");
                    // This node gets the menu straight away, and SetContextMenuStrip later assigns
                    // the same menu to it again, along with every other node that has children.
                    vertexDeclNode.ContextMenuStrip = m_MeshInfoContextMenuStrip;
                    VertexDeclaration decl = sharedVertexData.vertexDeclaration;
                    VertexElement[] elements = decl.GetElements();
                    // Each element becomes one node named by its semantic, with four children for
                    // index, offset, size and source. For example, a position element at offset 0
                    // from buffer 0 shows "Offset: 0" and "Source: 0".
                    foreach (VertexElement element in elements)
                    {
                        TreeNode elemNode = vertexDeclNode.Nodes.Add(element.Semantic.ToString());
                        elemNode.Nodes.Add("Index: " + element.Index.ToString());
                        elemNode.Nodes.Add("Offset: " + element.Offset.ToString());
                        elemNode.Nodes.Add("Size: " + element.Size.ToString());
                        elemNode.Nodes.Add("Source: " + element.Source.ToString());
                    }
                }
            }

            {
                // write materials
                TreeNode materialsNode = rootNode.Nodes.Add("Materials");
                {
                    // Walks the submeshes in iterator order. Two submeshes that use the same
                    // material each get their own node under "Materials".
                    Mesh.SubMeshIterator subMeshIt = loadedEntity.GetMesh().GetSubMeshIterator();
                    foreach (SubMesh subMesh in subMeshIt)
                    {
                        TreeNode subMeshNode = materialsNode.Nodes.Add(subMesh.MaterialName);

                        MaterialPtr materialPtr = (MaterialPtr)MaterialManager.Singleton.GetByName(subMesh.MaterialName);
                        // When the material lookup yields null, the node still shows the material
                        // name but has no children, and the loop moves to the next submesh.
                        if (materialPtr == null)
                            continue;

                        for (ushort techId = 0; techId < materialPtr.NumTechniques; ++techId)
                        {
                            TreeNode techniqueNode = subMeshNode.Nodes.Add(String.Format("Technique {0}", techId));
                            Technique technique = materialPtr.GetTechnique(techId);
                            // Every technique is listed, supported or not, with a flag telling
                            // whether the current hardware and render system can use it.
                            techniqueNode.Nodes.Add(String.Format("Supported: {0}", technique.IsSupported ? "Yes" : "No"));

                            for (ushort passId = 0; passId < technique.NumPasses; ++passId)
                            {
                                TreeNode passNode = techniqueNode.Nodes.Add(String.Format("Pass {0}", passId));

                                Pass pass = technique.GetPass(passId);
                                // A programmable pass lists its fragment and vertex programs. A
                                // pass without programs is marked as fixed-function instead.
                                if (pass.IsProgrammable)
                                {
                                    if (pass.HasFragmentProgram)
                                    {
                                        GpuProgramPtr fpPtr = (GpuProgramPtr)GpuProgramManager.Singleton.GetByName(pass.FragmentProgramName);
                                        // Found programs are shown as name, then syntax in
                                        // parentheses. A program named "shade" with syntax
                                        // "arbfp1" appears as "FP: shade(arbfp1)". When the
                                        // program manager has no entry for it, only the name
                                        // stored on the pass is shown.
                                        if (fpPtr != null)
                                            passNode.Nodes.Add(String.Format("FP: {1}({0})", fpPtr.SyntaxCode, fpPtr.Name));
                                        else
                                            passNode.Nodes.Add(String.Format("FP: {0}", pass.FragmentProgramName));
                                    }

                                    if (pass.HasVertexProgram)
                                    {
                                        GpuProgramPtr vpPtr = (GpuProgramPtr)GpuProgramManager.Singleton.GetByName(pass.VertexProgramName);
                                        if (vpPtr != null)
                                            passNode.Nodes.Add(String.Format("VP: {1}({0})", vpPtr.SyntaxCode, vpPtr.Name));
                                        else
                                            passNode.Nodes.Add(String.Format("VP: {0}", pass.VertexProgramName));
                                    }
                                }
                                else
                                {
                                    passNode.Nodes.Add("Fixed functions.");
                                }

                                // A pass with zero texture units gets an explicit note, because
                                // the loop below would add nothing for it.
                                if (pass.NumTextureUnitStates == 0)
                                {
                                    passNode.Nodes.Add("No textures.");
                                }

                                for (ushort texUnitId = 0; texUnitId < pass.NumTextureUnitStates; ++texUnitId)
                                {
                                    TreeNode texUnitNode = passNode.Nodes.Add(String.Format("Texture unit {0}", texUnitId));

                                    TextureUnitState texUnit = pass.GetTextureUnitState(texUnitId);
                                    // The branches are tested in order, so a unit lands in the
                                    // first case that matches. Cubic units are reported as cubic
                                    // even if they have several frames, and the animated case only
                                    // applies to non-cubic, non-blank units with more than one
                                    // frame.
                                    if (texUnit.Is3D() && texUnit.IsCubic)
                                    {
                                        TreeNode cubeNode = texUnitNode.Nodes.Add("3D Cubic texture");
                                        // The face names come from the main form, which derives
                                        // them from the unit's texture name. Each name becomes a
                                        // child of the cube node.
                                        String[] cubeNames = m_MainForm.GetCubeNames(texUnit.TextureName);
                                        foreach (String name in cubeNames)
                                        {
                                            cubeNode.Nodes.Add(name);
                                        }
                                    }
                                    else if (texUnit.IsCubic)
                                    {
                                        TreeNode cubeNode = texUnitNode.Nodes.Add("2D Cubic texture");
                                        String[] cubeNames = m_MainForm.GetCubeNames(texUnit.TextureName);
                                        foreach (String name in cubeNames)
                                        {
                                            cubeNode.Nodes.Add(name);
                                        }
                                    }
                                    else if (texUnit.IsBlank)
                                    {
                                        texUnitNode.Nodes.Add("Blank texture.");
                                    }
                                    else if (texUnit.NumFrames > 1)
                                    {
                                        TreeNode animNode = texUnitNode.Nodes.Add("Animated texture");
                                        animNode.Nodes.Add(String.Format("Duration: {0}", texUnit.AnimationDuration));
                                        // Frames are numbered from 0 to NumFrames - 1. A
                                        // three-frame unit therefore lists Frame 0, Frame 1 and
                                        // Frame 2, each with its own texture name.
                                        for (uint frameId = 0; frameId < texUnit.NumFrames; ++frameId)
                                        {
                                            animNode.Nodes.Add(String.Format("Frame {0}: {1}", frameId, texUnit.GetFrameTextureName(frameId)));
                                        }
                                    }
                                    else
                                    {
                                        texUnitNode.Nodes.Add(String.Format("Normal texture: {0}", texUnit.TextureName));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            {
                // write general geometry information
                TreeNode geometryNode = rootNode.Nodes.Add("Geometry");
                geometryNode.Nodes.Add(String.Format("EdgeList: {0}", loadedEntity.GetMesh().IsEdgeListBuilt.ToString()));

                // write SubMesh vertex declaration
                for (ushort subMeshId = 0; subMeshId < loadedEntity.GetMesh().NumSubMeshes; ++subMeshId)
                {
                    SubMesh subMesh = loadedEntity.GetMesh().GetSubMesh(subMeshId);
                    TreeNode subMeshNode = geometryNode.Nodes.Add(String.Format("SubMesh {0}, material: {1}", subMeshId, subMesh.MaterialName));
                    if (subMesh.useSharedVertices)
                    {
                        subMeshNode.Nodes.Add("Using shared geometry data.");
                    }
                    else
                    {
                        subMeshNode.Nodes.Add("Using dedicated geometry data.");
                    }

                    // IndexSize is measured in bytes, so multiplying by 8 gives the width shown. A
                    // 2-byte index buffer prints as "16Bit" and a 4-byte one as "32Bit".
                    subMeshNode.Nodes.Add(String.Format("Indices: {0} ({1}Bit)", subMesh.indexData.indexCount, subMesh.indexData.indexBuffer.IndexSize * 8));

                    RenderOperation renderOp = new RenderOperation();
                    // The submesh fills in a render operation supplied by the caller. Only the
                    // operation type is read from it, for example a triangle list.
                    subMesh._getRenderOperation(renderOp);
                    subMeshNode.Nodes.Add(String.Format("Render operation: {0}", renderOp.operationType));

                    VertexData vertexData;
                    // The vertex count comes from whichever data set the submesh actually draws
                    // from: the mesh's shared data or its own data.
                    if (subMesh.useSharedVertices)
                    {
                        vertexData = loadedEntity.GetMesh().sharedVertexData;
                    }
                    else
                    {
                        vertexData = subMesh.vertexData;
                    }

                    subMeshNode.Nodes.Add(String.Format("Vertices: {0}", vertexData.vertexCount));

                    {
                        // Unlike the vertex count above, the declaration is read only from the
                        // submesh's own data. A submesh that uses shared vertices therefore gets
                        // no "Vertex Declaration" node here, and its layout appears only in the
                        // shared section.
                        VertexData vertexDeclData = subMesh.vertexData;

                        if (vertexDeclData != null)
                        {
                            TreeNode vertexDeclNode = subMeshNode.Nodes.Add("Vertex Declaration:");
                            VertexDeclaration decl = vertexDeclData.vertexDeclaration;
                            VertexElement[] elements = decl.GetElements();
                            foreach (VertexElement element in elements)
                            {
                                TreeNode elemNode = vertexDeclNode.Nodes.Add(element.Semantic.ToString());
                                elemNode.Nodes.Add("Index: " + element.Index.ToString());
                                elemNode.Nodes.Add("Offset: " + element.Offset.ToString());
                                elemNode.Nodes.Add("Size: " + element.Size.ToString());
                                elemNode.Nodes.Add("Source: " + element.Source.ToString());
                            }
                        }
                    }
                }
            }

            {
                // write bounds
                TreeNode boundingNode = rootNode.Nodes.Add("Bounds");
                AxisAlignedBox bounds = loadedEntity.GetMesh().Bounds;
                boundingNode.Nodes.Add(String.Format("Maximum: {0}", bounds.Maximum.ToString()));
                boundingNode.Nodes.Add(String.Format("Minimum: {0}", bounds.Minimum.ToString()));
                // Volume is computed from the box extents and is printed together with the two
                // corner points.
                boundingNode.Nodes.Add(String.Format("Volume: {0}", bounds.Volume().ToString()));
            }

            // Only the root is expanded, so the first level of sections is visible while every
            // deeper level stays collapsed.
            rootNode.Expand();

            // This has to run after the whole tree is built, because it gives the menu only to
            // nodes that already have children.
            SetContextMenuStrip(rootNode);

            // Selecting on mouse press makes a right click change the selected node. The menu
            // handlers act on SelectedNode, so they then work on the node under the cursor.
            m_TreeView.MouseDown += new MouseEventHandler(m_TreeView_MouseDown);
        }

        private void m_TreeView_MouseDown(object sender, MouseEventArgs e) 
        { 
            // GetNodeAt returns null when the press lands on empty space, and that clears the
            // selection.
            m_TreeView.SelectedNode = m_TreeView.GetNodeAt(e.Location); 
        }

        //---------------------------------------------------------------------------

        private void SetContextMenuStrip(TreeNode curNode)
        {
            // Leaf nodes are skipped, so only nodes that can be expanded or collapsed offer the
            // context menu.
            if (curNode.Nodes.Count == 0)
            {
                return;     // no childs, so done
            }

            curNode.ContextMenuStrip = m_MeshInfoContextMenuStrip;
            foreach (TreeNode childNode in curNode.Nodes)
            {
                SetContextMenuStrip(childNode);
            }
        }

        //---------------------------------------------------------------------------

        private void expandCollapsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Expands the selected node and, recursively, every descendant that has children.
            expandCollapseNode(m_TreeView.SelectedNode, true);
        }

        //---------------------------------------------------------------------------

        private void collapseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Collapses the selected node and every descendant that has children, so expanding it
            // again later shows only its first level.
            expandCollapseNode(m_TreeView.SelectedNode, false);
        }

        //---------------------------------------------------------------------------

        private void expandCollapseNode(TreeNode curNode, bool expand)
        {
            // The recursion stops at leaves, because calling Expand or Collapse on a node without
            // children would have no visible effect.
            if (curNode.Nodes.Count == 0)
            {
                return;     // no childs, so done
            }

            if (expand)
            {
                curNode.Expand();
            }
            else
            {
                curNode.Collapse();
            }
            foreach (TreeNode childNode in curNode.Nodes)
            {
                expandCollapseNode(childNode, expand);
            }
        }

        //---------------------------------------------------------------------------

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the designer container also disposes the context menu strip, which was
            // created inside it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeshInfoForm));
            this.m_TreeView = new System.Windows.Forms.TreeView();
            this.m_MeshInfoContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandCollapsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MeshInfoContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TreeView
            // 
            this.m_TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TreeView.Location = new System.Drawing.Point(0, 0);
            this.m_TreeView.Name = "m_TreeView";
            this.m_TreeView.Size = new System.Drawing.Size(295, 485);
            this.m_TreeView.TabIndex = 0;
            // 
            // m_MeshInfoContextMenuStrip
            // 
            this.m_MeshInfoContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandCollapsToolStripMenuItem,
            this.collapseToolStripMenuItem});
            this.m_MeshInfoContextMenuStrip.Name = "m_MeshInfoContextMenuStrip";
            this.m_MeshInfoContextMenuStrip.Size = new System.Drawing.Size(157, 70);
            // 
            // expandCollapsToolStripMenuItem
            // 
            this.expandCollapsToolStripMenuItem.Name = "expandCollapsToolStripMenuItem";
            this.expandCollapsToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.expandCollapsToolStripMenuItem.Text = "Expand Childs";
            this.expandCollapsToolStripMenuItem.Click += new System.EventHandler(this.expandCollapsToolStripMenuItem_Click);
            // 
            // collapseToolStripMenuItem
            // 
            this.collapseToolStripMenuItem.Name = "collapseToolStripMenuItem";
            this.collapseToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.collapseToolStripMenuItem.Text = "Collapse Childs";
            this.collapseToolStripMenuItem.Click += new System.EventHandler(this.collapseToolStripMenuItem_Click);
            // 
            // MeshInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 485);
            this.Controls.Add(this.m_TreeView);
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MeshInfoForm";
            this.TabText = "Mesh Info";
            this.Text = "Mesh Info";
            this.m_MeshInfoContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        // main form
        private MainForm m_MainForm;
        /// <summary>
        /// Supplied through the OgreRoot setter and used only to look up the scene manager during
        /// OnMeshLoaded.
        /// </summary>
        private Mogre.Root m_OgreRoot;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Fills the whole panel and is rebuilt on every mesh load.
        /// </summary>
        private System.Windows.Forms.TreeView m_TreeView;
        /// <summary>
        /// One shared menu instance is assigned to all non-leaf nodes, and its two items act on
        /// whichever node is currently selected.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip m_MeshInfoContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem expandCollapsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem collapseToolStripMenuItem;
    }
}
