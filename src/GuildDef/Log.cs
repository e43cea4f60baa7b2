/*
 * Holds one guild log entry parsed from a server Hashtable: its key, log type, nickname and time.
 */
using System;
using System.Collections;

namespace GuildDef {
    class Log {
        public uint key { get; private set; }
        public EGuildLogType type { get; private set; }
        public string name { get; private set; }
        public DateTime date { get; private set; }

        public Log() {
        }

        public Log(Hashtable data) {
            key = uint.Parse(data["guildLogKey"].ToString());
            int typeValue = 0;
            // If logType does not parse as an int, type keeps the enum's default value of 0.
            if (int.TryParse(data["logType"].ToString(), out typeValue)) {
                type = (EGuildLogType)typeValue;
            }
            name = data["nickName"].ToString();
            date = DateTime.Parse(data["logDateTime"].ToString());
        }
    }
}
