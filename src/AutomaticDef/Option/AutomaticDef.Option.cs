/*
 * Holds per-mode settings for automatic play as lazily created singletons, one per mode, kept in a
 * static two-slot array indexed by the Mode value. Callers reach them through instance.wave and
 * instance.raid, which create the object on first access, and instance.Exit resets every one
 * created so far. Wave and Raid each bump a run counter on Enter when a repeat count is set. Wave
 * also switches itself off on Enter when Service.isAvailable finds nothing that enables it.
 */
namespace AutomaticDef.Option
{
    public class Basic
    {
        public Basic()
        {
            active = false;
            // auto is fixed at construction: -1 when the game reports autoplay on at the moment
            // the option is first created, else 0.
            auto = GameDataManager.Instance.IsAutoPlay() ? -1 : 0;
            repeat = 0;
            current = 0;
            ignore = 0;
        }

        public string name { get; set; }
        public bool active { get; set; }
        public int auto { get; set; }
        public int repeat { get; set; }
        public int current { get; set; }
        public int ignore { get; set; }
        public virtual void Enter() { }
        public virtual void Exit() { }
    }

    public class Wave : Basic
    {
        public Wave()
        {
            name = "Wave";
            reward = 0;
        }

        public int reward { get; set; }

        public override void Enter()
        {
            // An active wave stays active only while Service.isAvailable holds; an inactive one is
            // never switched on here.
            active = active ? Service.isAvailable : active;
            
            if (active)
            {
                // current counts entries only when a repeat count is set; with repeat at 0 it
                // stays 0.
                if (repeat > 0)
                {
                    ++current;
                }
            }
        }

        public override void Exit()
        {
            active = false;
            current = 0;
        }
    }

    public class Raid : Basic
    {
        public Raid()
        {
            name = "Raid";
        }

        public bool attempt { get; set; }

        public override void Enter()
        {
            // Unlike Wave, Raid keeps active as set and does not consult Service.isAvailable on
            // entry.
            if (active)
            {
                if (repeat > 0)
                {
                    ++current;
                }
            }
        }

        public override void Exit()
        {
            active = false;
            attempt = false;
            current = 0;
        }
    }

    public static class instance
    {
        static Basic[] options;

        static Basic Get(Mode mode)
        {
            if (options == null)
            {
                // Only two slots exist, so each Mode used here must cast to 0 or 1.
                options = new Basic[2];
            }

            if (options[(int)mode] == null)
            {
                if (mode == Mode.Wave)
                {
                    options[(int)mode] = new Wave();
                }
                else if (mode == Mode.Raid)
                {
                    options[(int)mode] = new Raid();
                }
                else
                {
                    // Any other mode gets a plain Basic with no Enter or Exit behaviour.
                    options[(int)mode] = new Basic();
                }
            }

            return options[(int)mode];
        }

        public static Wave wave
        {
            get
            {
                return Get(Mode.Wave) as Wave;
            }
        }

        public static Raid raid
        {
            get
            {
                return Get(Mode.Raid) as Raid;
            }
        }

        /// <summary>
        /// Only options already created are reset; Exit creates none, and the array is kept so
        /// later access reuses the same objects.
        /// </summary>
        public static void Exit()
        {
            if (options != null)
            {
                for (int i = 0, max = options.Length; i < max; ++i)
                {
                    if (options[i] != null)
                    {
                        options[i].Exit();
                    }
                }
            }
        }
    }
}
