/*
 * Lists the payment methods as fixed pairs, with Item1 a string code and Item2 a French label. The
 * list is created once and shared by every reader.
 */
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Providers
{
    public static class ModesReglement
    {
        public static List<Tuple<string, string>> Values { get; } = new List<Tuple<string, string>>
        {
            new Tuple<string, string>("30", "Virement bancaire"),
            new Tuple<string, string>("48", "Prélèvement"),
            new Tuple<string, string>("10", "Chèque"),
            new Tuple<string, string>("42", "Carte bancaire")
        };
    }
}
