/*
 * Names room layouts; Room casts each value to an int to index its arrays, so reordering members
 * changes which slot is used.
 */
using UnityEngine;

[System.Serializable]
public enum ROOM_LAYOUT {
    NINETIES,
    INBETWEENS,
    TWENTIES,
    HALLUCINATION_0,
    HALLUCINATION_1,
    HALLUCINATION_2,
    HALLUCINATION_3,
    HALLUCINATION_4,
    HALLUCINATION_5,
    HALLUCINATION_6,
    HALLUCINATION_7,
    HALLUCINATION_8,
    HALLUCINATION_9
}
