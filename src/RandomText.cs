/*
 * Prints ten lines of eighteen random capital letters to the console at start.
 */
using UnityEngine;
using TMPro;

public class RandomText : MonoBehaviour {

    void Start() {

        string result = string.Empty;
        for (int j = 0; j < 10; j++) {
            for (int i = 0; i < 18; i++) {
                // The integer Range excludes its upper bound, so 0..25 yields A through Z.
                result += (char)('A' + Random.Range(0, 26));
            }
            result += '\n';
        }
        print(result);
    }

}
