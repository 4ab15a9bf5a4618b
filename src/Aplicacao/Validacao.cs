using System;
using System.Linq;

namespace ZenroRix.Aplicacao
{
    /// <summary>
    /// Check-digit tests for CPF and CNPJ. Both take the text with or without its mask
    /// ("123.456.789-09", "12.345.678/0001-95"); only the digits count.
    /// </summary>
    public static class Validacao
    {
        public static bool CheckCpf(string cpf)
        {
            try
            {
                string n = new string(Funcoes.Get_Str(cpf).Where(char.IsDigit).ToArray());
                // A number of one repeated digit passes the arithmetic but is not a valid CPF.
                if (n.Length != 11 || n.Distinct().Count() == 1) return false;

                return n[9] - '0' == Digito(n.Substring(0, 9), new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 })
                    && n[10] - '0' == Digito(n.Substring(0, 10), new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static bool CheckCnpj(string cnpj)
        {
            try
            {
                string n = new string(Funcoes.Get_Str(cnpj).Where(char.IsDigit).ToArray());
                if (n.Length != 14 || n.Distinct().Count() == 1) return false;

                return n[12] - '0' == Digito(n.Substring(0, 12), new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 })
                    && n[13] - '0' == Digito(n.Substring(0, 13), new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Modulo-11 check digit: the weighted sum's remainder below 2 gives 0, otherwise 11 minus it.
        /// </summary>
        private static int Digito(string numero, int[] pesos)
        {
            int soma = 0;
            for (int i = 0; i < pesos.Length; i++)
                soma += (numero[i] - '0') * pesos[i];

            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
