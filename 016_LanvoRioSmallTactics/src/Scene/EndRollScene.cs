/*
 * Plays the credits roll. On entry it reads a settings file and builds text lines, images and
 * invisible pause markers as scene objects stacked below the bottom of a 1024 by 768 orthographic
 * view, then moves them upward each frame. A small state machine goes from Starting (fade-in) to
 * Running (auto scroll, manual scroll, user pause, skip) to FadingOutToTitleScene, and leaves the
 * scene once the fade-out ends. Pause markers hold the roll for a set time when they reach a given
 * height, and one may end the roll. All created objects are tracked in one list, which OnExit
 * destroys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using LanvoRio.Data;
using LanvoRio.Media.Data;
using LanvoRio.Media.RealTimeScene;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Input;
using LanvoRio.SmallTactics.Visual;

namespace LanvoRio.SmallTactics.Scene
{
    public class EndRollScene : IRealTimeScene
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Current phase: Starting until the fade-in completes, Running while input is read, and
        /// FadingOutToTitleScene until the fade-out completes and the scene exits.
        /// </summary>
        private EndRollSceneState m_state;

        private SceneManager m_sceneManager;

        /// <summary>
        /// Every scene object created for the roll, in creation order, so the last entry is the
        /// lowest on screen and decides when the roll has finished.
        /// </summary>
        private List<MovableObject> m_endRollItemList = new List<MovableObject>();

        /// <summary>
        /// Set on entry so that the first OnEndFrame call only clears it and does nothing else.
        /// </summary>
        private Boolean m_isFirstRenderFrame = true;
        /// <summary>
        /// Toggled by the pause button. While it is set, the auto scroll stops and pause-marker
        /// timers do not count down, but manual scrolling still works.
        /// </summary>
        private Boolean m_scrollPaused;
        /// <summary>
        /// Set while a pause marker holds the roll; it blocks every scroll, manual ones included.
        /// </summary>
        private Boolean m_pausedByEndRollPauseType;
        /// <summary>
        /// Set once the roll is over, either by scrolling past the end or by a pause marker with
        /// exit. It stops all scrolling and makes the Running state start the fade-out.
        /// </summary>
        private Boolean m_endRollCompleted;

        /// <summary>
        /// The pause marker now holding the roll. Its duration is counted down in place, and the
        /// field is null when no marker is active.
        /// </summary>
        private EndRollPauseType m_processingEndRollPause;

        public String Name
        {
            get; set;
        }

        public void OnEnter(SceneEnterEventArgs e)
        {
            // State is reset on each entry. The item list is not cleared here; OnExit empties it.
            m_isFirstRenderFrame = true;
            m_state = EndRollSceneState.Starting;
            OverlayManager.Singleton.GetByName("Application/Overlays/EndingScene").Show();

            VisualUtil.SetupOrthoCamera(AppContext.OgreWindow.Camera, 1024, 768, 10000);

            // Settings are read afresh on every entry, so pause durations counted down on an
            // earlier visit start full again.
            var endrollSettings = (EndRollSettingsType)SerializationUtil.Deserialize(ResourceUtil.ReadAsBytes(Constants.EndRollScene_SettingsFileName), typeof(EndRollSettingsType));

            // A layout failure is only logged. The scene still runs with whatever items were
            // created, and with none the roll counts as finished on the first scroll.
            if (!CreateEndRollElements(AppContext.OgreWindow.SceneManager, endrollSettings))
            {
                logger.Error("Load EndRollSettings failed.");
            }

            m_scrollPaused = false;
            m_pausedByEndRollPauseType = false;
            m_endRollCompleted = false;

            m_processingEndRollPause = null;

            // Records in the shared scene variables that the credits have been shown.
            RealTimeSceneManager.SceneVariables["EndRollProcessed"] = true;

            // An empty BGM file name means the roll runs without music.
            if (!String.IsNullOrEmpty(Constants.EndRollScene_BgmFileName))
            {
                AppAudioContext.Bgm = new SdlDotNet.Audio.Sound(ResourceUtil.ReadAsBytes(Constants.EndRollScene_BgmFileName));
                AppAudioContext.Bgm.Play();
            }

            AppVisualContext.BeginFadeIn();
        }

        public void OnBeginFrame(SceneFrameEventArgs e)
        {
        }

        public void OnEndFrame(SceneFrameEventArgs e)
        {
            // The first frame after entry is skipped entirely, including the fader update.
            if (m_isFirstRenderFrame)
            {
                m_isFirstRenderFrame = false;
                return;
            }

            // Despite its name, this flag means that a manual scroll in either direction happened
            // this frame, which replaces the automatic scroll.
            Boolean scrollUp = false;

            // Only the Running state reads input. The automatic scroll below still runs in
            // Starting and FadingOutToTitleScene, so the roll keeps moving during both fades.
            if (m_state == EndRollSceneState.Starting)
            {
                if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted)
                {
                    m_state = EndRollSceneState.Running;
                }
            }
            else if (m_state == EndRollSceneState.Running)
            {
                // Branches are checked in order, so Escape wins over completion and over the
                // scroll keys, and only one action is taken per frame.
                if (AppInputContext.Button_Escape.HasDownEdge)
                {
                    m_state = EndRollSceneState.FadingOutToTitleScene;
                    AppVisualContext.BeginFadeOut();
                    AppAudioContext.FadeOut();
                    AppAudioContext.NumberInput.Play();
                }
                else if (this.EndRollCompleted)
                {
                    m_state = EndRollSceneState.FadingOutToTitleScene;
                    AppVisualContext.BeginFadeOut();
                    AppAudioContext.FadeOut();
                }
                else if (AppInputContext.Button_Up.IsDown)
                {
                    scrollUp = true;
                    // Manual scroll moves 300 units per second. Up passes a negative delta, which
                    // moves the items down to go back; Down moves them up faster.
                    ScrollUpEndRollItems(-e.DeltaSinceLastFrame * 300);
                }
                else if (AppInputContext.Button_Down.IsDown)
                {
                    scrollUp = true;
                    ScrollUpEndRollItems(e.DeltaSinceLastFrame * 300);
                }
                else if (AppInputContext.Button_PauseEndRoll.HasDownEdge)
                {
                    m_scrollPaused = !m_scrollPaused;
                }
            }
            else if (m_state == EndRollSceneState.FadingOutToTitleScene)
            {
                if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted)
                {
                    // Leaves the scene, reporting Exit as true in the results.
                    e.Exit(new Dictionary<String, Object>() { { "Exit", true } });
                }
            }

            if (!scrollUp && !m_scrollPaused)
            {
                // Automatic scroll is the velocity constant times the frame time: for example, 60
                // units per second and 0.016 s move the items 0.96 units.
                ScrollUpEndRollItems(Constants.EndRollScene_ScrollVelocity * e.DeltaSinceLastFrame);
            }

            // Pause markers are checked after the move, so a marker that reached its height this
            // frame takes effect before the next frame's scroll.
            ProcessEndRollPause(e.DeltaSinceLastFrame);

            AppVisualContext.ScreenFader.Update(e.DeltaSinceLastFrame);
        }

        public void OnExit(SceneExitEventArgs e)
        {
            // Stops and releases the music before the items are destroyed and the overlay is
            // hidden.
            if (AppAudioContext.Bgm != null)
            {
                AppAudioContext.Bgm.Close();
                AppAudioContext.Bgm = null;
            }

            DestroyEndRollElements();
            OverlayManager.Singleton.GetByName("Application/Overlays/EndingScene").Hide();
        }

        /// <summary>
        /// Lays the items out top to bottom with a cursor, currentPositionY, that starts one text
        /// height below y = 0 and moves further down for each entry. It returns false on a line
        /// with more than two items or on any exception, and items already created stay in the
        /// list.
        /// </summary>
        private Boolean CreateEndRollElements(SceneManager sceneManager, EndRollSettingsType endrollSettings)
        {
            Boolean retVal;

            try
            {
                m_sceneManager = sceneManager;

                Int32 count = 0;
                // For example, with textHeight 20 and lineSpacing 4, the cursor starts at -20 and
                // the first text line moves it to -44.
                Single currentPositionY = -endrollSettings.textHeight;
                Single lineSpacing = 0;
                Single imageSpacing = 0;

                if (endrollSettings.lineSpacingSpecified)
                {
                    lineSpacing = endrollSettings.lineSpacing;
                }
                if (endrollSettings.imageSpacingSpecified)
                {
                    imageSpacing = endrollSettings.imageSpacing;
                }

                // Spacing entries without a height use this default. It is 1 unless
                // EndRollDefaults holds a spacing element; if there are several, the last one
                // wins.
                EndRollSpacingType defaultSpacing = new EndRollSpacingType() { height = 1, heightSpecified = true };
                foreach (Object endrollObject in endrollSettings.EndRollDefaults.Items)
                {
                    if (endrollObject is EndRollSpacingType)
                    {
                        defaultSpacing.height = (endrollObject as EndRollSpacingType).height;
                    }
                }

                foreach (Object endrollObject in endrollSettings.EndRollObjectList.Items)
                {
                    if (endrollObject is EndRollTextType)
                    {
                        EndRollTextType textLine = (endrollObject as EndRollTextType);

                        // A line holds at most two Caption or Text items, which later become a
                        // centred single item or a left and right pair.
                        if (textLine.Items.Length > 2)
                        {
                            logger.ErrorFormat("EndRollLine element has more than 2 items. Item count: {0}", textLine.Items.Length);
                            return false;
                        }

                        // The cursor moves down by one text height plus line spacing per line,
                        // even when the line holds a caption of another height.
                        currentPositionY -= endrollSettings.textHeight + lineSpacing;

                        List<MovableText> movableTexts = new List<MovableText>();

                        for (int i = 0; i < textLine.Items.Length; ++i)
                        {
                            if (textLine.ItemsElementName[i] == ItemsChoiceType.Caption)
                            {
                                String text = textLine.Items[i];
                                MovableText movableText = new MovableText("EndRollLine_Caption_" + count, text, endrollSettings.captionFont);
                                movableText.CharacterHeight = (UInt32)endrollSettings.captionHeight;
                                movableText.Color = new ColourValue(1.0f, 1.0f, 1.0f);
                                movableText.SetTextAlignment(MovableText.HorizontalAlignment.H_LEFT, MovableText.VerticalAlignment.V_ABOVE);
                                // The node is raised by half the caption height and the text
                                // lowered by the same amount through AdditionalHeight.
                                movableText.AdditionalHeight = -endrollSettings.captionHeight / 2;

                                sceneManager.RootSceneNode.CreateChildSceneNode().AttachObject(movableText);
                                movableText.ParentSceneNode.Position = new Vector3(0, currentPositionY + endrollSettings.captionHeight / 2, 0);

                                movableTexts.Add(movableText);
                                m_endRollItemList.Add(movableText);
                            }
                            else if (textLine.ItemsElementName[i] == ItemsChoiceType.Text)
                            {
                                String text = textLine.Items[i];
                                MovableText movableText = new MovableText("EndRollLine_Text_" + count, text, endrollSettings.captionFont);
                                movableText.CharacterHeight = (UInt32)endrollSettings.textHeight;
                                movableText.Color = new ColourValue(1.0f, 1.0f, 1.0f);
                                movableText.SetTextAlignment(MovableText.HorizontalAlignment.H_LEFT, MovableText.VerticalAlignment.V_ABOVE);
                                movableText.AdditionalHeight = -endrollSettings.textHeight / 2;

                                sceneManager.RootSceneNode.CreateChildSceneNode().AttachObject(movableText);
                                movableText.ParentSceneNode.Position = new Vector3(0, currentPositionY + endrollSettings.textHeight / 2, 0);

                                movableTexts.Add(movableText);
                                m_endRollItemList.Add(movableText);
                            }
                        }

                        // Width is estimated rather than measured: each glyph adds its aspect
                        // ratio times the character height times 0.9. A single item is centred on
                        // x = 512, so a width of 200 gives x = 512 - 100 - 1 = 411.
                        if (movableTexts.Count == 1)
                        {
                            Font font = FontManager.Singleton.GetByName(movableTexts[0].FontName).Target as Font;

                            Single width = 0;
                            foreach (Char c in movableTexts[0].Caption)
                            {
                                width += font.GetGlyphAspectRatio(c) * 1.0f * (Single)movableTexts[0].CharacterHeight * 0.9f;
                            }
                            movableTexts[0].ParentSceneNode.Position += new Vector3(1024 / 2 - width / 2 - 1.0f, 0, 0);
                        }
                        else if (movableTexts.Count == 2)
                        {
                            // Two items sit on either side of the centre with a gap of textSpacing
                            // (default 2), and only the first item's width is measured. For
                            // example, a width of 100 and a gap of 2 give x = 512 - 100 - 1 - 1 =
                            // 410 for the first item and x = 512 + 1 - 1 = 512 for the second.
                            Single duplicationRequiredWidth = 2;
                            if (endrollSettings.textSpacingSpecified)
                            {
                                duplicationRequiredWidth = endrollSettings.textSpacing;
                            }

                            Font font = FontManager.Singleton.GetByName(movableTexts[0].FontName).Target as Font;

                            Single width = 0;
                            foreach (Char c in movableTexts[0].Caption)
                            {
                                width += font.GetGlyphAspectRatio(c) * 1.0f * (Single)movableTexts[0].CharacterHeight * 0.9f;
                            }
                            movableTexts[0].ParentSceneNode.Position += new Vector3(1024 / 2 - width - duplicationRequiredWidth / 2 - 1.0f, 0, 0);
                            movableTexts[1].ParentSceneNode.Position += new Vector3(1024 / 2 + duplicationRequiredWidth / 2 - 1.0f, 0, 0);
                        }

                        ++count;
                    }
                    else if (endrollObject is EndRollImageType)
                    {
                        EndRollImageType endrollImage = (endrollObject as EndRollImageType);

                        MaterialPtr endrollImageMaterial = (MaterialPtr)MaterialManager.Singleton.GetByName(endrollImage.materialName);

                        // The first texture of the first pass of the first technique gives the
                        // image's natural size and aspect ratio.
                        Pair<UInt32, UInt32> imageSize = endrollImageMaterial.GetTechnique(0).GetPass(0).GetTextureUnitState(0).GetTextureDimensions();
                        Single aspectRate = (Single)imageSize.first / (Single)imageSize.second;

                        Single width = 0;
                        Single height = 0;
                        // If both width and height are given, they are used as is. If only one is
                        // given, the other is derived from the texture's aspect ratio, and if
                        // neither is given, the texture's own size is used. For example, a 200 by
                        // 100 texture with height 50 gives width 100.
                        if (endrollImage.heightSpecified)
                        {
                            if (endrollImage.widthSpecified)
                            {
                                width = endrollImage.width;
                                height = endrollImage.height;
                            }
                            else
                            {
                                width = endrollImage.height * aspectRate;
                                height = endrollImage.height;
                            }
                        }
                        else
                        {
                            if (endrollImage.widthSpecified)
                            {
                                width = endrollImage.width;
                                height = endrollImage.width / aspectRate;
                            }
                            else
                            {
                                width = imageSize.first;
                                height = imageSize.second;
                            }
                        }

                        // Images advance the cursor by their own height plus imageSpacing, not
                        // lineSpacing. They are centred on x = 512 because the rectangle's origin
                        // is its centre.
                        currentPositionY -= height + imageSpacing;

                        var manualObject = VisualUtil.CreateRectangleManualObject(sceneManager, "EndRollScene.EndRollImage[" + count + "]", endrollImage.materialName,
                            width, height, GenerateVertexOrigin.Center);
                        manualObject.Visible = true;

                        sceneManager.RootSceneNode.CreateChildSceneNode().AttachObject(manualObject);
                        manualObject.ParentSceneNode.Position = new Vector3(1024 / 2, currentPositionY + height / 2, 0);

                        m_endRollItemList.Add(manualObject);

                        ++count;
                    }
                    else if (endrollObject is EndRollSpacingType)
                    {
                        EndRollSpacingType spacing = endrollObject as EndRollSpacingType;

                        // A spacing entry only moves the cursor and creates no object; lineSpacing
                        // is added in both cases.
                        if (spacing.heightSpecified)
                        {
                            currentPositionY -= spacing.height + lineSpacing;
                        }
                        else
                        {
                            currentPositionY -= defaultSpacing.height + lineSpacing;
                        }
                    }
                    else if (endrollObject is EndRollPauseType)
                    {
                        EndRollPauseType pause = endrollObject as EndRollPauseType;

                        // A pause marker is an invisible 1 by 1 rectangle at the cursor, carrying
                        // its settings in UserObject. It does not move the cursor, so it sits at
                        // the bottom of the entry above it.
                        var manualObject = VisualUtil.CreateRectangleManualObject(sceneManager, "EndRollScene.EndRollPause[" + count + "]", Constants.EndRollScene_TransparentMaterial,
                            1.0f, 1.0f, GenerateVertexOrigin.Center);
                        manualObject.UserObject = pause;

                        sceneManager.RootSceneNode.CreateChildSceneNode().AttachObject(manualObject);
                        manualObject.ParentSceneNode.Position = new Vector3(1024 / 2, currentPositionY, 0);

                        m_endRollItemList.Add(manualObject);

                        ++count;
                    }
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                retVal = false;
            }

            return retVal;
        }

        private void DestroyEndRollElements()
        {
            if (m_endRollItemList == null)
            {
                return;
            }

            // Every item's scene node is destroyed, but only non-text objects are passed to
            // DestroyMovableObject.
            foreach (var movableObject in m_endRollItemList)
            {
                var sceneNode = movableObject.ParentSceneNode;

                if (!(movableObject is MovableText))
                {
                    m_sceneManager.DestroyMovableObject(movableObject);
                }

                VisualUtil.DestroySceneNode(sceneNode);
            }
            // The list is emptied so that the next entry starts with no items.
            m_endRollItemList.Clear();
        }

        /// <summary>
        /// Moves every item by deltaY, where positive is up, unless a pause marker holds the roll
        /// or the roll has ended.
        /// </summary>
        private void ScrollUpEndRollItems(Single deltaY)
        {
            if (m_pausedByEndRollPauseType)
            {
                return;
            }

            if (m_endRollCompleted)
            {
                return;
            }

            foreach (var movableObject in m_endRollItemList)
            {
                var sceneNode = movableObject.ParentSceneNode;
                sceneNode.Position += new Vector3(0, deltaY, 0);
            }

            // The roll ends once the last created item has moved 100 units above the top of the
            // 768-high view; an empty list ends it at once.
            if (m_endRollItemList.Count == 0 || m_endRollItemList.Last().ParentSceneNode.Position.y > 768 + 100)
            {
                m_endRollCompleted = true;
            }
        }

        private void ProcessEndRollPause(Single delta)
        {
            // While the user pause is on, an active marker's remaining time is frozen and no new
            // marker is picked up.
            if (m_scrollPaused)
            {
                return;
            }

            if (m_pausedByEndRollPauseType)
            {
                // Release happens on the call after the time reaches zero. For example, a 2 s
                // pause at 0.5 s per frame counts 2, 1.5, 1, 0.5, 0 and releases on the fifth call
                // after the marker was picked up.
                if (m_processingEndRollPause.duration <= 0)
                {
                    m_pausedByEndRollPauseType = false;

                    // A marker with exit set ends the roll when its time is up, which makes the
                    // Running state start the fade-out.
                    if (m_processingEndRollPause.exit)
                    {
                        m_endRollCompleted = true;
                    }

                    m_processingEndRollPause = null;

                    return;
                }

                m_processingEndRollPause.duration -= delta;

                return;
            }

            // A marker triggers once its node has risen to its position; markers without a
            // position never trigger.
            foreach (var movableObject in m_endRollItemList)
            {
                Object userObj = movableObject.UserObject;
                if (userObj is EndRollPauseType)
                {
                    EndRollPauseType endrollPause = userObj as EndRollPauseType;
                    if (endrollPause.positionSpecified)
                    {
                        if (movableObject.ParentSceneNode.Position.y >= endrollPause.position)
                        {
                            m_pausedByEndRollPauseType = true;

                            m_processingEndRollPause = endrollPause;
                            if (!endrollPause.durationSpecified)
                            {
                                // An unspecified duration defaults to one second.
                                endrollPause.duration = 1.0f;
                            }

                            // Clearing UserObject makes each marker fire only once. The scan does
                            // not stop here, so if several markers qualify in one frame, each is
                            // consumed and the last one becomes the active pause.
                            movableObject.UserObject = null;
                        }
                    }
                }
            }
        }

        private Boolean EndRollCompleted
        {
            get { return m_endRollCompleted; }
        }
    }
}
