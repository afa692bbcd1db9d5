/*
 * Abstract base that keeps the Canvy given at construction and exposes it through a read-only
 * property.
 */
namespace VideoEditor.Components.Markup.Drawing {
    public abstract class CanvyComponent {
        
        private readonly Canvy _canvy;

        public Canvy Canvy {
            get {
                return this._canvy;
            }
        }

        protected CanvyComponent(Canvy canvy) {
            this._canvy = canvy;
        }
    }
}
