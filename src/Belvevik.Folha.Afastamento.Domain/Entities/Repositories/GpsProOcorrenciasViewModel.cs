/*
 * Holds one row of 110 occurrence-code slots, each a string that starts empty, and answers whether
 * a given code belongs to fixed groups of those slots. CustodiaInss reads slots 06 and 81–85,
 * AcidenteTrabalho reads slots 07 and 87–91, and OcorenciasOficiais joins both; each wraps every
 * slot value in dots and concatenates the results. The three Verificar methods reject blank input,
 * wrap the code in dots and search the matching string, so a match means the code equals a whole
 * slot value. The strings are rebuilt on every call, so changes to the slots show up at once.
 */
using System;
using System.Text;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class GpsProOcorrenciasViewModel
    {
        /// <summary>
        /// Not read by any method in this class; it travels with the slots as data.
        /// </summary>
        public string RegistroUnicoCodigo { get; set; } = string.Empty;
        /// <summary>
        /// The 110 slots are set from outside; only 12 of them feed the lookup groups below, so
        /// changing a code in any other slot leaves all three Verificar results unchanged.
        /// </summary>
        public string OcorrenciaCodigo01 { get; set; } = string.Empty;
        public string OcorrenciaCodigo02 { get; set; } = string.Empty;
        public string OcorrenciaCodigo03 { get; set; } = string.Empty;
        public string OcorrenciaCodigo04 { get; set; } = string.Empty;
        public string OcorrenciaCodigo05 { get; set; } = string.Empty;
        public string OcorrenciaCodigo06 { get; set; } = string.Empty;
        public string OcorrenciaCodigo07 { get; set; } = string.Empty;
        public string OcorrenciaCodigo08 { get; set; } = string.Empty;
        public string OcorrenciaCodigo09 { get; set; } = string.Empty;
        public string OcorrenciaCodigo10 { get; set; } = string.Empty;
        public string OcorrenciaCodigo11 { get; set; } = string.Empty;
        public string OcorrenciaCodigo12 { get; set; } = string.Empty;
        public string OcorrenciaCodigo13 { get; set; } = string.Empty;
        public string OcorrenciaCodigo14 { get; set; } = string.Empty;
        public string OcorrenciaCodigo15 { get; set; } = string.Empty;
        public string OcorrenciaCodigo16 { get; set; } = string.Empty;
        public string OcorrenciaCodigo17 { get; set; } = string.Empty;
        public string OcorrenciaCodigo18 { get; set; } = string.Empty;
        public string OcorrenciaCodigo19 { get; set; } = string.Empty;
        public string OcorrenciaCodigo20 { get; set; } = string.Empty;
        public string OcorrenciaCodigo21 { get; set; } = string.Empty;
        public string OcorrenciaCodigo22 { get; set; } = string.Empty;
        public string OcorrenciaCodigo23 { get; set; } = string.Empty;
        public string OcorrenciaCodigo24 { get; set; } = string.Empty;
        public string OcorrenciaCodigo25 { get; set; } = string.Empty;
        public string OcorrenciaCodigo26 { get; set; } = string.Empty;
        public string OcorrenciaCodigo27 { get; set; } = string.Empty;
        public string OcorrenciaCodigo28 { get; set; } = string.Empty;
        public string OcorrenciaCodigo29 { get; set; } = string.Empty;
        public string OcorrenciaCodigo30 { get; set; } = string.Empty;
        public string OcorrenciaCodigo31 { get; set; } = string.Empty;
        public string OcorrenciaCodigo32 { get; set; } = string.Empty;
        public string OcorrenciaCodigo33 { get; set; } = string.Empty;
        public string OcorrenciaCodigo34 { get; set; } = string.Empty;
        public string OcorrenciaCodigo35 { get; set; } = string.Empty;
        public string OcorrenciaCodigo36 { get; set; } = string.Empty;
        public string OcorrenciaCodigo37 { get; set; } = string.Empty;
        public string OcorrenciaCodigo38 { get; set; } = string.Empty;
        public string OcorrenciaCodigo39 { get; set; } = string.Empty;
        public string OcorrenciaCodigo40 { get; set; } = string.Empty;
        public string OcorrenciaCodigo41 { get; set; } = string.Empty;
        public string OcorrenciaCodigo42 { get; set; } = string.Empty;
        public string OcorrenciaCodigo43 { get; set; } = string.Empty;
        public string OcorrenciaCodigo44 { get; set; } = string.Empty;
        public string OcorrenciaCodigo45 { get; set; } = string.Empty;
        public string OcorrenciaCodigo46 { get; set; } = string.Empty;
        public string OcorrenciaCodigo47 { get; set; } = string.Empty;
        public string OcorrenciaCodigo48 { get; set; } = string.Empty;
        public string OcorrenciaCodigo49 { get; set; } = string.Empty;
        public string OcorrenciaCodigo50 { get; set; } = string.Empty;
        public string OcorrenciaCodigo51 { get; set; } = string.Empty;
        public string OcorrenciaCodigo52 { get; set; } = string.Empty;
        public string OcorrenciaCodigo53 { get; set; } = string.Empty;
        public string OcorrenciaCodigo54 { get; set; } = string.Empty;
        public string OcorrenciaCodigo55 { get; set; } = string.Empty;
        public string OcorrenciaCodigo56 { get; set; } = string.Empty;
        public string OcorrenciaCodigo57 { get; set; } = string.Empty;
        public string OcorrenciaCodigo58 { get; set; } = string.Empty;
        public string OcorrenciaCodigo59 { get; set; } = string.Empty;
        public string OcorrenciaCodigo60 { get; set; } = string.Empty;
        public string OcorrenciaCodigo61 { get; set; } = string.Empty;
        public string OcorrenciaCodigo62 { get; set; } = string.Empty;
        public string OcorrenciaCodigo63 { get; set; } = string.Empty;
        public string OcorrenciaCodigo64 { get; set; } = string.Empty;
        public string OcorrenciaCodigo65 { get; set; } = string.Empty;
        public string OcorrenciaCodigo66 { get; set; } = string.Empty;
        public string OcorrenciaCodigo67 { get; set; } = string.Empty;
        public string OcorrenciaCodigo68 { get; set; } = string.Empty;
        public string OcorrenciaCodigo69 { get; set; } = string.Empty;
        public string OcorrenciaCodigo70 { get; set; } = string.Empty;
        public string OcorrenciaCodigo71 { get; set; } = string.Empty;
        public string OcorrenciaCodigo72 { get; set; } = string.Empty;
        public string OcorrenciaCodigo73 { get; set; } = string.Empty;
        public string OcorrenciaCodigo74 { get; set; } = string.Empty;
        public string OcorrenciaCodigo75 { get; set; } = string.Empty;
        public string OcorrenciaCodigo76 { get; set; } = string.Empty;
        public string OcorrenciaCodigo77 { get; set; } = string.Empty;
        public string OcorrenciaCodigo78 { get; set; } = string.Empty;
        public string OcorrenciaCodigo79 { get; set; } = string.Empty;
        public string OcorrenciaCodigo80 { get; set; } = string.Empty;
        public string OcorrenciaCodigo81 { get; set; } = string.Empty;
        public string OcorrenciaCodigo82 { get; set; } = string.Empty;
        public string OcorrenciaCodigo83 { get; set; } = string.Empty;
        public string OcorrenciaCodigo84 { get; set; } = string.Empty;
        public string OcorrenciaCodigo85 { get; set; } = string.Empty;
        public string OcorrenciaCodigo86 { get; set; } = string.Empty;
        public string OcorrenciaCodigo87 { get; set; } = string.Empty;
        public string OcorrenciaCodigo88 { get; set; } = string.Empty;
        public string OcorrenciaCodigo89 { get; set; } = string.Empty;
        public string OcorrenciaCodigo90 { get; set; } = string.Empty;
        public string OcorrenciaCodigo91 { get; set; } = string.Empty;
        public string OcorrenciaCodigo92 { get; set; } = string.Empty;
        public string OcorrenciaCodigo93 { get; set; } = string.Empty;
        public string OcorrenciaCodigo94 { get; set; } = string.Empty;
        public string OcorrenciaCodigo95 { get; set; } = string.Empty;
        public string OcorrenciaCodigo96 { get; set; } = string.Empty;
        public string OcorrenciaCodigo97 { get; set; } = string.Empty;
        public string OcorrenciaCodigo98 { get; set; } = string.Empty;
        public string OcorrenciaCodigo99 { get; set; } = string.Empty;
        public string OcorrenciaCodigo100 { get; set; } = string.Empty;
        public string OcorrenciaCodigo101 { get; set; } = string.Empty;
        public string OcorrenciaCodigo102 { get; set; } = string.Empty;
        public string OcorrenciaCodigo103 { get; set; } = string.Empty;
        public string OcorrenciaCodigo104 { get; set; } = string.Empty;
        public string OcorrenciaCodigo105 { get; set; } = string.Empty;
        public string OcorrenciaCodigo106 { get; set; } = string.Empty;
        public string OcorrenciaCodigo107 { get; set; } = string.Empty;
        public string OcorrenciaCodigo108 { get; set; } = string.Empty;
        public string OcorrenciaCodigo109 { get; set; } = string.Empty;
        public string OcorrenciaCodigo110 { get; set; } = string.Empty;

        /// <summary>
        /// For a code with no dots in it, the result equals VerificarCustodiaInss OR
        /// VerificarAcidenteTrabalho for the same input, because it searches the concatenation of
        /// both group strings.
        /// </summary>
        public bool VerificarOcorreciasOficiais(string codigo)
        {
            // Without this guard an empty code would become the search text "..", which every
            // group string contains at each slot boundary, so blank input would always match.
            if (string.IsNullOrWhiteSpace(codigo))
            {
                return false;
            }

            // Worked example: with OcorrenciaCodigo06 = "A1" and OcorrenciaCodigo07 = "B2", the
            // joined string begins ".A1.." and its accident part begins ".B2.", so searching
            // ".A1." or ".B2." succeeds, while codigo "A" becomes ".A." and fails because the dots
            // force a whole-value match. The comparison is ordinal and case-sensitive and nothing
            // is trimmed, so "a1" or " A1" does not match.
            return OcorenciasOficiais().Contains("." + codigo + ".");
        }

        /// <summary>
        /// Same whole-value lookup, limited to slots 07 and 87–91; blank input returns false before
        /// any string is built.
        /// </summary>
        public bool VerificarAcidenteTrabalho(string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo))
            {
                return false;
            }

            return AcidenteTrabalho().Contains("." + codigo + ".");
        }

        /// <summary>
        /// Same lookup, limited to slots 06 and 81–85; a code stored in both groups makes this
        /// method and VerificarAcidenteTrabalho both return true.
        /// </summary>
        public bool VerificarCustodiaInss(string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo))
            {
                return false;
            }

            return CustodiaInss().Contains("." + codigo + ".");
        }

        /// <summary>
        /// Returns 12 dot-wrapped segments, the six custody ones followed by the six accident ones;
        /// with all slots empty it is 24 dots, never an empty string.
        /// </summary>
        public string OcorenciasOficiais()
        {
            return CustodiaInss() +
                   AcidenteTrabalho();
        }

        /// <summary>
        /// Builds the six-segment custody string; each slot becomes "." + value + ".", so a null
        /// slot adds ".." just like an empty one, because string concatenation treats null as
        /// empty.
        /// </summary>
        public string CustodiaInss()
        {
            var val = new StringBuilder();

            // Example: slot 06 = "A1" and slot 81 = "C3" with 82–85 empty give ".A1..C3." followed
            // by eight more dots, each empty slot adding two.
            val.Append("." + OcorrenciaCodigo06 + ".");
            val.Append("." + OcorrenciaCodigo81 + ".");
            val.Append("." + OcorrenciaCodigo82 + ".");
            val.Append("." + OcorrenciaCodigo83 + ".");
            val.Append("." + OcorrenciaCodigo84 + ".");
            val.Append("." + OcorrenciaCodigo85 + ".");

            return val.ToString();
        }

        /// <summary>
        /// Builds the six-segment accident string the same way from slots 07 and 87–91; slot 86 is
        /// in neither group, so a code held only there is found by no Verificar method.
        /// </summary>
        public string AcidenteTrabalho()
        {
            var val = new StringBuilder();

            val.Append("." + OcorrenciaCodigo07 + ".");
            val.Append("." + OcorrenciaCodigo87 + ".");
            val.Append("." + OcorrenciaCodigo88 + ".");
            val.Append("." + OcorrenciaCodigo89 + ".");
            val.Append("." + OcorrenciaCodigo90 + ".");
            val.Append("." + OcorrenciaCodigo91 + ".");

            return val.ToString();
        }
    }
}
