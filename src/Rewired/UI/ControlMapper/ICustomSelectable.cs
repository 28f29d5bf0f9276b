using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {
    /// <summary>
    /// Interface for custom selectable UI objects to provide additional graphics based on custom states
    /// such as conflict state and disabled state.
    /// </summary>
    public interface ICustomSelectable : ICancelHandler {
        event UnityEngine.Events.UnityAction CancelEvent;

        /// <summary>
        /// Look for a disabled item while highlighted, one setting per Selectable transition style:
        /// sprite swap, color tint or animation trigger.
        /// </summary>
        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }
        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }
    }
}
