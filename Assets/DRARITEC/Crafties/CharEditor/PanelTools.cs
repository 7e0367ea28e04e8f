/*
 * Runs the tool panel so that one tool from _tools is current and only that tool is shown enabled.
 * SelectTool raises OnChangeTool, disables every tool (which also disarms bath mixing), then
 * enables the match with the palette's current color. It then re-marks the palette color, except
 * for Eraser, which clears all palette markers. Palette color changes retint or enable the current
 * tool, and swatch presses re-raise OnChangeTool. _currentTool must be set, for example by
 * SetDefaultTool, before palette events arrive.
 */
using System;
using System.Collections.Generic;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.CharEditor
{
    [Serializable]
    public class PanelTools : SceneObject
    {
        [UnityDI.Dependency]
        public PanelPalette PanelPalette { private get; set; }

        /// <summary>
        /// Null until SelectTool finds a tool of the requested type.
        /// </summary>
        private PanelToolContainer _currentTool;

        public event Action<ToolType> OnChangeTool;

        [UnityEngine.SerializeField]
        private List<PanelToolContainer> _tools;
        
        public override void Awake()
        {
            base.Awake();
            foreach (var toolContainer in _tools)
            {
                toolContainer.Init();
            }
        }

        /// <summary>
        /// Handlers go on in OnEnable and off in OnDisable, so a re-enabled panel selects tools again.
        /// </summary>
        public void OnEnable()
        {
            PanelPalette.OnDragColor += PanelPaletteOnDragColor;
            PanelPalette.OnChangeColor += PanelPaletteOnChangeColor;
            foreach (var toolContainer in _tools)
            {
                toolContainer.Activated += ActivatedEventHandler;
            }
        }

        public void OnDisable()
        {
            PanelPalette.OnDragColor -= PanelPaletteOnDragColor;
            PanelPalette.OnChangeColor -= PanelPaletteOnChangeColor;
            foreach (var toolContainer in _tools)
            {
                toolContainer.Activated -= ActivatedEventHandler;
            }
        }

        public void DisableAllTools()
        {
            foreach (PanelToolContainer tool in _tools)
            {
                if (tool != null)
                {
                    tool.Disable();
                }
            }
            // Also disarms both baths through the palette, so a tool switch cancels any pending
            // tap-to-apply.
            PanelPalette.ChangeColorMixCondition(false);
        }

        private void ActivatedEventHandler(ToolType toolType)
        {
            SelectTool(toolType);
        }

        private void PanelPaletteOnChangeColor(UnityEngine.Color color)
        {
            // An enabled tool only tweens its marker to the new color, while a disabled one is
            // enabled with it.
            if (_currentTool.State)
            {
                _currentTool.SetColor(color);
            }
            else
            {
                _currentTool.Enable(color);
            }
        }

        private void PanelPaletteOnDragColor()
        {
            // Raised with the unchanged current type, so listeners also react to a swatch press.
            if (OnChangeTool != null)
                OnChangeTool(_currentTool.Type);
            _currentTool.Enable(PanelPalette.GetCurrentColor());
        }

        private void SelectTool(ToolType tool)
        {
            foreach (PanelToolContainer toolContainer in _tools)
            {
                if (toolContainer.Type != tool)
                    continue;

                // Raised before the old tools are disabled, so listeners see the event while the
                // previous tool is still enabled.
                if (OnChangeTool != null)
                    OnChangeTool(toolContainer.Type);

                DisableAllTools();
                _currentTool = toolContainer;
                // If the palette has no selection yet, GetCurrentColor first selects Red.
                _currentTool.Enable(PanelPalette.GetCurrentColor());
                
                if (_currentTool.Type == ToolType.Eraser)
                {
                    PanelPalette.DisableAllColors();
                    return;
                }
                // Restores the current palette marker, which the Eraser branch may have cleared,
                // without raising OnChangeColor.
                PanelPalette.SetCurrentColor();
            }
        }

        public void SetDefaultTool()
        {
            SelectTool(ToolType.Pen);
        }
    }
}
