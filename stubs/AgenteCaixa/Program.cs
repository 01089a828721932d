// Stand-in for the checkout agent (the service on each checkout that ZalteVex.CentralGerenciamento talks to on TCP 9899):
// no checkout runs here, so this small program listens on the checkout's loopback address and
// answers the commands as ZalteVex.CentralGerenciamento reads them. Built on ZalteVex.Comunicacao's Servidor.
//
//   ZalteVex.AgenteCaixa.exe IP [USUARIO SENHA]    (user/password of the checkout database,
//                                                   default CAIXA/CAIXA)
using System;
using System.Threading;
using ZalteVex.Comunicacao;

namespace ZalteVex.AgenteCaixa
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("uso: ZalteVex.AgenteCaixa.exe IP [USUARIO SENHA]");
                Environment.Exit(2);
            }

            ProcessadorAgente.Endereco = args[0];
            if (args.Length == 3)
            {
                ProcessadorAgente.Usuario = args[1];
                ProcessadorAgente.Senha = args[2];
            }

            var servidor = new ServidorProcessador<ProcessadorAgente>(args[0], 9899);
            var finalizado = new ManualResetEvent(false);
            servidor.Iniciado += (s, e) => Console.WriteLine("agente do caixa em {0}:9899", args[0]);
            servidor.Finalizado += (s, e) =>
            {
                var erro = ((System.ComponentModel.RunWorkerCompletedEventArgs)e).Error;
                if (erro != null)
                    Console.Error.WriteLine(erro.Message);
                finalizado.Set();
            };
            servidor.Iniciar();
            finalizado.WaitOne();
        }
    }
}
