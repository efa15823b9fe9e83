/*
 * A plain data record with no behaviour, holding one entity row as public settable properties: ID,
 * prefix, entity, continent, UTC difference and further attributes. ITU and CQ values are held as
 * strings, and the UTC difference as a double.
 */
using System;

namespace ValmeZo
{
    class DXCC
    {
        public long DXCC_ID { get; set; }
        public string DXCC_Prefix { get; set; }
        public string DXCC_Entity { get; set; }
        public string DXCC_Continent { get; set; }
        public Double DXCC_UTCdiff { get; set; }
        public string DXCC_Width { get; set; }
        public string DXCC_Length { get; set; }
        public string DXCC_ITU { get; set; }
        public string DXCC_CQ { get; set; }
        public string DXCC_Code { get; set; }
        public string DXCC_Dummy { get; set; }
        public string DXCC_ValidFrom { get; set; }
        public DateTime DXCC_Created { get; set; }
        public DateTime DXCC_Modified { get; set; }
        public string DXCC_CreatedBy { get; set; }
        public string DXCC_ModifiedBy { get; set; }
    }
}
