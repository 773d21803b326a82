// The library's one short example, a launcher's part: Example.exe clientUrl gameFolder queryAddress.
// example/run.sh serves the client and starts the game server stand-in for it.
using Launcher.Extension.Exceptions;
using Launcher.Extension.Services;
using Launcher.Extension.Utils;
using System;
using System.IO;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args[0], game = args[1], server = args[2];
            Directory.CreateDirectory(game);
            GameFolder.SetCurrentGame("236");
            GameFolder.PathToGame = game;
            GameFolder.ArgumentsLineGame = "-nolog +connect 127.0.0.1:28015";
            Console.WriteLine($"Папка игры: {GameFolder.PathToGame}, параметры: {GameFolder.ArgumentsLineGame}");

            try
            {
                Console.WriteLine("Клиент актуален: " + new ClientFilesChecker(url, game).CheckIsGameFilesOutdate());
            }
            catch (NoGameFilesException ex) { Console.WriteLine("Клиент не установлен: " + ex.Message); }

            using (ClientDownloader downloader = new ClientDownloader(url, game))
            {
                downloader.UpdatedStatusProgress += status => Console.WriteLine("Статус: " + status);
                downloader.UpdatedDownloadProgress += (progress, speed) => Console.WriteLine($"Загрузка: {progress}% ({speed} КБ/с)");
                downloader.Start();
                while (downloader.GameIsRunning)
                    Thread.Sleep(100);
            }
            Console.WriteLine("Игра запущена с параметрами: " + File.ReadAllText(Path.Combine(game, "arguments.txt")));

            GameFolder.DetectGame(game, out string devblog);
            Console.WriteLine("Версия клиента: " + devblog);

            var info = SteamQueryParser.GetInformationAsync(devblog, server).Result;
            Console.WriteLine($"Сервер: {info.Name}, игроки {info.PublicOnline}, карта {info.MapName}, вайп {info.WipeDate}");
        }
    }
}
