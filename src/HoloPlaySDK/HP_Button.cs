/*
 * Lists five button values; FOUR is declared before THREE, so FOUR's integer value is 2 and
 * THREE's is 3.
 */
using UnityEngine;

namespace HoloPlaySDK {
    public enum HP_Button {
        ONE,
        TWO,
        FOUR,
        THREE,
        HOME
    }

}
