/*
 * Assigns two or three given values to the referenced targets in a randomly chosen order, picking
 * each of the 2 or 6 possible orderings with equal chance.
 */
using System;
using UnityEngine;

namespace RandomUtilities {
    public static class RandomUtils {
        public static void SetValues<T>(ref T target1, ref T target2, T value1, T value2) {
            // Integer Random.Range excludes its upper bound, so choice is 0 or 1 and the default
            // branch is never reached.
            var choice = UnityEngine.Random.Range(0, 2);
            switch (choice) {
                case 0:
                    target1 = value1;
                    target2 = value2;
                    break;
                case 1:
                    target1 = value2;
                    target2 = value1;
                    break;
                default:
                    throw new Exception();
            }
        }
        public static void SetValues<T>(ref T target1, ref T target2, ref T target3, T value1, T value2, T value3) {
            // choice is 0..5, with one case per permutation. For example, case 3 puts value2,
            // value3 and value1 into targets 1, 2 and 3.
            var choice = UnityEngine.Random.Range(0, 6);
            switch (choice) {
                case 0:
                    target1 = value1;
                    target2 = value2;
                    target3 = value3;
                    break;
                case 1:
                    target1 = value1;
                    target2 = value3;
                    target3 = value2;
                    break;
                case 2:
                    target1 = value2;
                    target2 = value1;
                    target3 = value3;
                    break;
                case 3:
                    target1 = value2;
                    target2 = value3;
                    target3 = value1;
                    break;
                case 4:
                    target1 = value3;
                    target2 = value1;
                    target3 = value2;
                    break;
                case 5:
                    target1 = value3;
                    target2 = value2;
                    target3 = value1;
                    break;
                default:
                    throw new Exception();
            }
        }
    }
}
