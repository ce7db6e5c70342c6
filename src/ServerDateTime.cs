/*
 * Data holder whose only member is a public string for a date and time, kept as unparsed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerDateTime{
    public string datetime;
}
