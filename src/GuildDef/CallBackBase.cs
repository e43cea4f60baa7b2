/*
 * Gives subclasses one static UIGuild reference; the constructor is protected.
 */
namespace GuildDef {
    class CallBackBase {
        public static UIGuild ui;

        protected CallBackBase() {
        }
    }
}
