/*
 * Two-way dictionary: Add stores each pair in both directions, and Forward and Reverse index the
 * two dictionaries by key.
 */
using System.Collections.Generic;

public class Map<T1,T2> {
    public Indexer<T1,T2>                       Forward { get; }
    public Indexer<T2,T1>                       Reverse { get; }
    readonly Dictionary<T1,T2>                  _forward = new Dictionary<T1,T2>();
    readonly Dictionary<T2,T1>                  _reverse = new Dictionary<T2,T1>();

    public                                      Map() {
        this.Forward = new Indexer<T1,T2>(_forward);
        this.Reverse = new Indexer<T2,T1>(_reverse);
    }

    public void                                 Add(T1 t1, T2 t2) {
        // Dictionary.Add throws on a key already present, so each T1 and each T2 may occur only
        // once.
        _forward.Add(t1, t2);
        _reverse.Add(t2, t1);
    }

    public class                                Indexer<T3,T4> {
        private readonly Dictionary<T3,T4>      _dictionary;

        public                                  Indexer(Dictionary<T3,T4> dictionary) {
            _dictionary = dictionary;
        }

        /// <summary>
        /// Reads throw KeyNotFoundException for missing keys; a write changes only this dictionary,
        /// not the opposite direction.
        /// </summary>
        public T4                               this[T3 index] {
            get { return  _dictionary[index]; }
            set { _dictionary[index] = value; }
        }
    }
}
