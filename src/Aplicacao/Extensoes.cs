using Microsoft.Maui.Controls;

namespace ZenroRix.Aplicacao
{
    /// <summary>
    /// Extension forms of the Funcoes helpers (x.Get_Str(), picker.PosicionaPicker(v)...). Funcoes
    /// is not a static class and cannot hold them, so each one hands on to the Funcoes method of
    /// the same name.
    /// </summary>
    public static class Extensoes
    {
        public static string Get_Str(this object obj)
        {
            return Funcoes.Get_Str(obj);
        }

        public static int Get_Int(this object obj)
        {
            return Funcoes.Get_Int(obj);
        }

        public static bool Vazio(this object obj)
        {
            return Funcoes.Vazio(obj);
        }

        public static string BuscarCol(this string vlr, string sep, int pos = 0)
        {
            return Funcoes.BuscarCol(vlr, sep, pos);
        }

        public static void PosicionaPicker(this Picker obj, string vlr = "")
        {
            Funcoes.PosicionaPicker(obj, vlr);
        }
    }
}
