/*
 * Holds the data of one logged radio contact as settable properties, plus three static
 * dictionaries shared by the whole program that collect such objects keyed by a long. The two
 * constructors fill most properties in one call: the first leaves CQ, ITU, Distrikt, IOTA and SOTA
 * unset, and the second also fills them. Values are stored exactly as given, with no checks, so an
 * End before Start or an empty Call is accepted.
 */
using System;
using System.Collections.Generic;

namespace ValmeZo
{
    class QSO
    {
        #region class default constructor
        /// <summary>
        /// Leaves every property at its default: strings null, numbers 0, booleans false and both
        /// DateTime values at DateTime.MinValue, so callers must assign what they need afterwards.
        /// </summary>
        public QSO()
        { }
        #endregion

        // create QSO w/o DXCC, CQ, ITU, IOTA, SOTA
        #region constructor
        public QSO(
            int countQSOs,
            long dbId,
            DateTime created, string createdBy, DateTime modified, string modifiedBy,
            DateTime start, DateTime end,
            double frequency, string band, string mode,
            string call, string name, string rST_sent, string rST_received, string dok, string locator, string state, string qTH, string country,
            bool isContact, bool isSWL, string comment, string qSLvia, string qSLmanager
            )
        {

            // countQSOs is kept in QSOCount, separate from DbId. Neither constructor sets Cont,
            // and this one leaves CQ and ITU at 0 and Distrikt, IOTA and SOTA null.
            QSOCount = countQSOs;
            DbId = dbId;

            Created = created;
            CreatedBy = createdBy;
            Modified = modified;
            ModifiedBy = modifiedBy;

            Start = start;
            End = end;

            Frequency = frequency;
            Band = band;
            Mode = mode;

            Call = call;
            Name = name;
            RST_sent = rST_sent;
            RST_received = rST_received;
            DOK = dok;
            Locator = locator;
            State = state;
            QTH = qTH;
            Country = country;

            IsContact = isContact;
            IsSWL = isSWL;
            Comment = comment;
            QSLvia = qSLvia;
            QSLmanager = qSLmanager;
        }
        #endregion

        #region constructor2
        /// <summary>
        /// Takes the same first 25 parameters in the same order, then cqz, itu, distr, iota and
        /// sota. Most are strings, so a swapped pair of arguments still compiles and lands in the
        /// wrong property.
        /// </summary>
        public QSO(
            int countQSOs,
            long dbId,
            DateTime created, string createdBy, DateTime modified, string modifiedBy,
            DateTime start, DateTime end,
            double frequency, string band, string mode,
            string call, string name, string rST_sent, string rST_received, string dok, string locator, string state, string qTH, string country,
            bool isContact, bool isSWL, string comment, string qSLvia, string qSLmanager,
            int cqz, int itu, string distr, string iota, string sota
            )
        {
            QSOCount = countQSOs;
            DbId = dbId;

            Created = created;
            CreatedBy = createdBy;
            Modified = modified;
            ModifiedBy = modifiedBy;

            Start = start;
            End = end;

            Frequency = frequency;
            Band = band;
            Mode = mode;

            Call = call;
            Name = name;
            RST_sent = rST_sent;
            RST_received = rST_received;
            DOK = dok;
            Locator = locator;
            State = state;
            QTH = qTH;
            Country = country;

            IsContact = isContact;
            IsSWL = isSWL;
            Comment = comment;
            QSLvia = qSLvia;
            QSLmanager = qSLmanager;

            // The parameter names differ from the properties: cqz goes to CQ and distr goes to
            // Distrikt.
            CQ = cqz;
            ITU = itu;
            Distrikt = distr;
            IOTA = iota;
            SOTA = sota;
        }
        #endregion

        #region methods
        public int Create()
        {
            return 0;
        }

        public int List()
        {
            return 0;
        }

        public int Delete()
        {
            return 0;
        }
        #endregion

        #region QSO properties
        public int QSOCount { get; set; }
        public long DbId { get; set; }

        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Modified { get; set; }
        public string ModifiedBy { get; set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// Frequency and Band are stored independently; nothing here derives one from the other, so
        /// they can disagree.
        /// </summary>
        public double Frequency { get; set; }
        public string Band { get; set; }
        public string Mode { get; set; }
        public string Call { get; set; }
        public string Name { get; set; }
        public string RST_sent { get; set; }
        public string RST_received { get; set; }
        public string DOK { get; set; }
        public string Locator { get; set; }
        public string State { get; set; }
        public string QTH { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Cont is not set by either constructor and stays null unless assigned directly.
        /// </summary>
        public string Cont { get; set; }
        public int CQ { get; set; }
        public int ITU { get; set; }
        public string Distrikt { get; set; }
        public string IOTA { get; set; }
        public string SOTA { get; set; }
        /// <summary>
        /// IsContact and IsSWL are separate flags; nothing here prevents both from being true.
        /// </summary>
        public bool IsContact { get; set; }
        public bool IsSWL { get; set; }
        public string Comment { get; set; }
        public string QSLvia { get; set; }
        public string QSLmanager { get; set; }
        #endregion

        #region QSO Listen
        /// <summary>
        /// These are static, so every caller shares one instance of each collection. Add with a key
        /// already present throws ArgumentException, while the indexer silently replaces the entry.
        /// Entries stay until removed or cleared.
        /// </summary>
        public static Dictionary<long, QSO> QSOCol = new Dictionary<long, QSO>();
        public static Dictionary<long, QSO> QSOshortList = new Dictionary<long, QSO>();
        public static Dictionary<long, QSO> importedADIFqsoCol = new Dictionary<long, QSO>();
        #endregion
    }
}
