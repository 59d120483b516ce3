/*
 * Declares the terminal's shared data shapes: its open states, log categories, a registered
 * command's handler with its argument-count bounds and help text, and one stored log entry.
 */
namespace CommandTerminal
{
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Serialization;

    public enum TerminalState { Close, OpenSmall, OpenFull };
    public enum TerminalLogType { Error, Assert, Warning, Message, Exception, Input, ShellMessage };

    public struct CommandInfo
    {
        public Action<CommandArg[]> proc;
        public int max_arg_count;
        public int min_arg_count;
        public string help;
    }

    public struct LogItem
    {
        public TerminalLogType type;
        public string message;
        public string stack_trace;
    }
}
