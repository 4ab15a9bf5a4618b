/*
 * Checks the CPF and CNPJ check-digit validation.
 */
using ZenroRix.Aplicacao;

namespace ZenroRix.Tests;

/// <summary>The CPF/CNPJ check (Validacao) that the prospect job rests on.</summary>
public class UtilsTests
{
    [Fact]
    public void Validacao_ChecksCpfAndCnpjDigits()
    {
        // Weights 10..2 on 529982247 sum to 295; 295 mod 11 = 9, and 11 − 9 = 2, the first check
        // digit.
        Assert.True(Validacao.CheckCpf("529.982.247-25"));
        Assert.False(Validacao.CheckCpf("529.982.247-24"));
        Assert.False(Validacao.CheckCpf("111.111.111-11"));
        Assert.True(Validacao.CheckCnpj("11.222.333/0001-81"));
        Assert.False(Validacao.CheckCnpj("11.222.333/0001-82"));
        Assert.False(Validacao.CheckCnpj(""));
    }
}
