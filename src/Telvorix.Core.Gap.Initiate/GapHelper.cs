/*
 * Wraps three COM components, each created by ProgID on first use and cached in a static field,
 * behind static methods for a calculator, a calendar, folder display, user permissions and
 * per-company permission codes. Each getter creates its instance only when its field is null, so
 * later calls reuse it until it is released. The calculator and calendar methods release their
 * instance after every call. The user component stays cached until Close. The company lookup reads
 * paths and the user from Setting and releases its instance after enumeration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace Telvorix.Core.Gap.Initiate
{
    public static class GapHelper
    {
        /// <summary>
        /// Null means the instance is not yet created or was already released; the getters and
        /// Close both rely on this.
        /// </summary>
        static dynamic _proCalc32ClsPrincipal;
        static dynamic _proGguclsProGgu;
        static dynamic _proUsu20ComObject;
        private static dynamic ProGguclsProGgu
        {
            get
            {
                if (_proGguclsProGgu == null) 
                {
                    // Type.GetTypeFromProgID returns null when the ProgID is not registered, and
                    // Activator.CreateInstance then throws.
                    _proGguclsProGgu = Activator.CreateInstance(Type.GetTypeFromProgID("vbpProGgu.clsProGgu"));
                }
                return _proGguclsProGgu;
            }
        }
        private static dynamic ProCalc32ClsPrincipal
        {
            get
            {
                if (_proCalc32ClsPrincipal == null) 
                {
                    _proCalc32ClsPrincipal = Activator.CreateInstance(Type.GetTypeFromProgID("ProCalc32.clsPrincipal"));
                }

                return _proCalc32ClsPrincipal;
            }
        }
        /// <summary>
        /// Within this class, only Close releases this instance, so MostrarPastas and
        /// VerificarPermissoes share it across calls.
        /// </summary>
        internal static dynamic ProUsu20ComObject
        {
            get
            {                
                if (_proUsu20ComObject == null)
                {
                    _proUsu20ComObject = Activator.CreateInstance(Type.GetTypeFromProgID("vbpProUsu20.clsProUsu20"));
                }
                return _proUsu20ComObject;
            }
        }

        /// <summary>
        /// Opens the calculator and returns the chosen value. The finally block releases the
        /// instance and clears the field, so the next call builds a new one.
        /// </summary>
        public static string AbreCalculadora()
        {
            try
            {
                ProCalc32ClsPrincipal.AbreCalculadora();
                return ProCalc32ClsPrincipal.ValorEscolhido;
            }
            catch (Exception ex)
            {
                // Any failure, including an unregistered ProgID, surfaces as ArgumentNullException
                // with the original exception as inner exception.
                throw new ArgumentNullException("Erro na chamada dos componentes ProCalc32", ex);
            }
            finally
            {
                if (ProCalc32ClsPrincipal != null)
                {
                    Marshal.ReleaseComObject(ProCalc32ClsPrincipal);
                    _proCalc32ClsPrincipal = null;
                }
            }
        }

        /// <summary>
        /// Follows the same release pattern as AbreCalculadora, but returns TransfereString after
        /// the calendar call.
        /// </summary>
        public static string AbreCalendario()
        {
            try
            {
                ProCalc32ClsPrincipal.AbreCalendario();
                return ProCalc32ClsPrincipal.TransfereString;
            }
            catch (Exception ex)
            {
                throw new ArgumentNullException("Erro na chamada dos componentes ProCalc32", ex);
            }
            finally
            {
                if (ProCalc32ClsPrincipal != null)
                {
                    Marshal.ReleaseComObject(ProCalc32ClsPrincipal);
                    _proCalc32ClsPrincipal = null;
                }
            }
        }

        public static void MostrarPastas()
        {
            try
            {
                ProUsu20ComObject.MostrarPastas();
            }
            catch (Exception ex)
            {
                throw new ArgumentNullException("Erro na chamada dos componentes ProCalc32", ex);
            }
        }

        /// <summary>
        /// Reads the three flags from the component's Permissoes object. If any read throws, the
        /// method throws, so no partial set of out values is returned.
        /// </summary>
        public static void VerificarPermissoes(out bool permiteInclusao, out bool permiteAlteracao, out bool permiteExclusao)
        {
            try
            {
                permiteInclusao = ProUsu20ComObject.Permissoes.PermiteInclusao;
                permiteAlteracao = ProUsu20ComObject.Permissoes.PermiteAlteracao; 
                permiteExclusao = ProUsu20ComObject.Permissoes.PermiteExclusao;
            }
            catch (Exception ex)
            {
                throw new ArgumentNullException("Erro na chamada dos componentes ProCalc32", ex);
            }
        }

        /// <summary>
        /// This is an iterator, so nothing runs, including the path assignment and the component
        /// call, until the caller enumerates. With Setting null it yields nothing.
        /// </summary>
        public static IEnumerable<string> RetornarPermissaoEmpresas()
        {
            if (Setting != null)
            {
                // The paths are copied onto the component first, and DirG is then read back from
                // it as the first argument of the call.
                ProGguclsProGgu.DirP = Setting.DirP;
                ProGguclsProGgu.DirG = Setting.DirG;

                dynamic dadosProcedimentos;
                try
                {
                    dadosProcedimentos = ProGguclsProGgu.RetornarPermissaoEmpresas(ProGguclsProGgu.DirG, Setting.UsuarioGap);
                }
                catch (Exception ex)
                {
                    throw new ArgumentNullException("Erro na chamada do componentes do ProGgu", ex);
                }

                if (dadosProcedimentos != null)
                {
                    // The collection is 1-based. With Count() returning 3, items 1, 2 and 3 are
                    // read and each Codigo is yielded as a string.
                    for (int i = 1; i <= dadosProcedimentos.Count(); i++)
                    {
                        yield return (string)dadosProcedimentos.Item(i).Codigo;
                    }
                }

                // This runs only when the caller enumerates to the end. Stopping early, as with
                // First(), leaves the instance cached until Close.
                if (ProGguclsProGgu != null)
                {
                    Marshal.ReleaseComObject(ProGguclsProGgu);
                    _proGguclsProGgu = null;
                }
            }
        }

        /// <summary>
        /// Supplies DirP, DirG and UsuarioGap to RetornarPermissaoEmpresas and must be assigned
        /// before that method is enumerated.
        /// </summary>
        internal static GapSetting Setting { get; set; }

        /// <summary>
        /// Reads the fields directly rather than the properties, so it releases only instances that
        /// exist and never creates one.
        /// </summary>
        internal static void Close()
        {
            if (_proUsu20ComObject != null)
            {
                Marshal.ReleaseComObject(_proUsu20ComObject);
                _proUsu20ComObject = null;
            }
            if (_proCalc32ClsPrincipal != null)
            {
                Marshal.ReleaseComObject(_proCalc32ClsPrincipal);
                _proCalc32ClsPrincipal = null;
            }
            if (_proGguclsProGgu != null)
            {
                Marshal.ReleaseComObject(_proGguclsProGgu);
                _proGguclsProGgu = null;
            }
        }
    }
}
