/*
 * Serializable holder of the player's messages, which Mailbox keeps newest first.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MailboxData
{
    public List<Mail> messages = new List<Mail>();
}
