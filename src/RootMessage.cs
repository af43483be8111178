/*
 * Wraps a list of inbox messages in a single field named messages.
 */
using System.Collections.Generic;

public class RootMessage
{
    public List<Message> messages;
}
