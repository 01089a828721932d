/*
 * Kinds of branch; Nenhum is the enum's default value.
 */
namespace ZalteVex.EstruturaDeCaixas
{
	public enum TipoDeFilial
	{
		Nenhum,
		Loja
	}
}
