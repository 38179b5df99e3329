/*
 * Splits an upper-case plaintext into three letter rows whose values (A=1 to Z=26) add up, mod 26,
 * to each plaintext letter. The first two rows are random and the third makes up the difference.
 * All three rows are printed, with a line break after every 16 letters.
 */
using UnityEngine;

public class Triptych : MonoBehaviour {
    public string plaintext;

    string formattedOutput;

    string triptych1;
    string triptych2;
    string triptych3;

    void Start() {
        // For each character in plaintext
        for (int i = 0; i < plaintext.Length; i++) {
            int plaintextCharValue = plaintext[i] - 64;
            int randTwoValue = Random.Range(1, 27);
            int randThreeValue = Random.Range(1, 27);
            // The % is applied before the subtraction. For example, C (3) with random values 20
            // and 10 gives 3 - 4 = -1, which wraps to 25 (Y), and 20 + 10 + 25 = 55 ≡ 3 mod 26.
            int calculatedValueThree = plaintextCharValue - (randTwoValue + randThreeValue) % 26;

            if (calculatedValueThree <= 0) {
                calculatedValueThree += 26;
            }

            // fill formatted output chars
            formattedOutput += plaintext[i];

            triptych1 += (char)(randTwoValue + 64);
            triptych2 += (char)(randThreeValue + 64);
            triptych3 += (char)(calculatedValueThree + 64);

            if ((i + 1) % 16 == 0) {
                formattedOutput += '\n';
                triptych1 += '\n';
                triptych2 += '\n';
                triptych3 += '\n';
            }
        }
        print(triptych1);
        print(triptych2);
        print(triptych3);
    }
}
