/*
 * A mutable pair with two untyped slots, optional source text and a debug index, whose string form
 * is produced by the engine's PrincString printer.
 */
using System;

namespace DORROTRA.ILISP {
    public class Cons {
        public object Car;
        public object Cdr;
        public string SourceDescription;
        public Int32 DebugIndex = -1;

        public Cons() {
        }
        public Cons(object _car) {
            this.Car = _car;
        }
        public Cons(object _car, object _cdr) {
            this.Car = _car;
            this.Cdr = _cdr;
        }
        public override string ToString() {
            return LispEngine.PrincString(this);
        }
    }
}
