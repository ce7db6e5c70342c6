/*
 * One serializable message for the player: its text, a timestamp, and a read flag that starts
 * false.
 */
using System;

[Serializable]
public class Mail
{
    public string message;
    public DateTime date;
    public bool read;

    public Mail(string message, DateTime date)
    {
        this.message = message;
        this.date = date;
    }
}
