/*
 * Base class for canvas drawing tools. Subclasses supply the tool type, the shape state and the
 * per-event handlers. This class passes mouse events on only while IsActive is set, and lets
 * subclasses announce that a shape has started. The public Handle methods have event-handler
 * signatures and are the entry points; the abstract HandleTool methods are what subclasses
 * implement.
 */
using System;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Drawing {
    public abstract class CanvyToolBase : CanvyComponent {
        public abstract CanvyToolType ToolType { get; }
        public abstract bool IsProcessingShape { get; }

        private EventHandler _beginProcessingShape;

        public event EventHandler BeginProcessingShape {
            add {
                var eventHandler = _beginProcessingShape;
                EventHandler expected;
                // This is a lock-free add: combine onto a snapshot, then publish with
                // CompareExchange. If another thread changed the field in between, the returned
                // value differs from the snapshot and the loop retries with it.
                do {
                    expected = eventHandler;
                    var updated = (EventHandler)Delegate.Combine(expected, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _beginProcessingShape, updated, expected);
                } while (eventHandler != expected);
            }
            remove {
                var eventHandler = _beginProcessingShape;
                EventHandler expected;
                // Same retry loop as add, but with Delegate.Remove. Removing a handler that was
                // never added leaves the list unchanged.
                do {
                    expected = eventHandler;
                    var updated = (EventHandler)Delegate.Remove(expected, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _beginProcessingShape, updated, expected);
                } while (eventHandler != expected);
            }
        }

        protected CanvyToolBase(Canvy canvy) : base(canvy) {
        }

        public bool IsActive { get; set; }

        protected void OnBeginProcessingShape() {
            // Reading the field into a local first means a concurrent removal of the last handler
            // can't make it null between the check and the invoke.
            var handler = _beginProcessingShape;
            if (handler != null)
                handler.Invoke(this, new EventArgs());
        }

        public abstract void HandleToolMouseDown(MouseButtonEventArgs e);
        public abstract void HandleToolMouseUp(MouseButtonEventArgs e);
        public abstract void HandleToolMouseMove(MouseEventArgs e);

        /// <summary>
        /// This only clears IsActive. An override must call base, or the Handle methods keep
        /// forwarding events.
        /// </summary>
        public virtual void Abort() {
            IsActive = false;
        }

        public void HandleMouseDown(object sender, MouseButtonEventArgs e) {
            if (!IsActive)
                return;
            HandleToolMouseDown(e);
        }

        public void HandleMouseUp(object sender, MouseButtonEventArgs e) {
            if (!IsActive)
                return;

            // Only left-button releases reach HandleToolMouseUp, while presses and moves are
            // passed on for every button.
            if (e.ChangedButton != MouseButton.Left) return;

            HandleToolMouseUp(e);
        }

        public void HandleMouseMove(object sender, MouseEventArgs e) {
            if (!IsActive)
                return;
            HandleToolMouseMove(e);
        }
    }
}
