/*
 * A plain list of HelpContent entries, passed from the dictionary to the help window.
 */
using System.Collections.Generic;

namespace Editor {
    public class HelpContentCollection : List<HelpContent> {
    }
}
