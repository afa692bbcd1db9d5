/*
 * Holds an Id and raises PropertyChanged each time it is set. Handlers are added and removed with
 * lock-free compare-and-swap loops on one shared delegate field, and OnPropertyChanged reads that
 * field once before invoking it.
 */
namespace VideoEditor.ServerInteraction {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    
    public class ServiceFormBase : INotifyPropertyChanged {
        
        private string _id;

        private PropertyChangedEventHandler _propertyChanged;

        public string Id {
            get {
                return this._id;
            }
            set {
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler a = this._propertyChanged;
                PropertyChangedEventHandler b;
                // CompareExchange returns the value it found, so a mismatch with b means another
                // thread changed the list first and the step retries.
                do {
                    b = a;
                    System.Delegate c = System.Delegate.Combine(b, value);
                    a = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, ((PropertyChangedEventHandler)(c)), b);
                }
                while ((object)(a) != (object)(b));
            }
            remove {
                PropertyChangedEventHandler a = this._propertyChanged;
                PropertyChangedEventHandler b;
                do {
                    b = a;
                    // Removing a handler that is not subscribed leaves the delegate as it was.
                    System.Delegate c = System.Delegate.Remove(b, value);
                    a = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, ((PropertyChangedEventHandler)(c)), b);
                }
                while ((object)(a) != (object)(b));
            }
        }

        public void OnPropertyChanged(string propertyName = null) {
            // The local copy keeps a concurrent removal from emptying the field between the null
            // check and the call.
            PropertyChangedEventHandler a = this._propertyChanged;
            if ((a != null)) {
                a(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
