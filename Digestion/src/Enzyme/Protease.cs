using System;
using System.Collections.Generic;
using System.Linq;

namespace Digestion.Enzyme
{
    /// <summary>
    /// A digest rule made of one or more cleavage sites; it cuts wherever any of them matches.
    /// </summary>
    internal class Protease : IEnzyme
    {
        private readonly string name;
        private readonly CleavageSite[] sites;

        internal Protease(string name, IEnumerable<CleavageSite> sites)
        {
            this.name = name;
            // Duplicates (e.g. after combining Trypsin with Trypsin) are dropped, so the rule text
            // stays the same however often a site is added.
            this.sites = sites.GroupBy(s => s.ToString()).Select(g => g.First()).ToArray();
        }

        public string getName()
        {
            return name;
        }

        /// <summary>
        /// The sites joined by commas, e.g. "[KR]|[^P]".
        /// </summary>
        public string getRule()
        {
            return string.Join(",", sites.Select(s => s.ToString()));
        }

        public bool isCleavageSite(string sequence, int position)
        {
            if (position <= 0 || position >= sequence.Length)
            {
                return false;
            }
            char left = sequence[position - 1];
            char right = sequence[position];
            for (int i = 0; i < sites.Length; i++)
            {
                if (sites[i].matches(left, right))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The union of both rules, named "first+second".
        /// </summary>
        public IEnzyme combine(IEnzyme other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            IEnumerable<CleavageSite> otherSites = other is Protease ? ((Protease)other).sites : EnzymeFactory.parseSites(other.getRule());
            return new Protease(name + "+" + other.getName(), sites.Concat(otherSites));
        }

        public override string ToString()
        {
            return name;
        }
    }
}
