// The Phone stand-in's console: after each command it prints the screen and reads the next one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public partial class Phone
    {
        private const string Help = @"команды:
  tap ТЕКСТ [N]          нажать на текст, кнопку или картинку (N-й из одинаковых)
  type ПОЛЕ ТЕКСТ        ввести текст в поле (по подсказке или тексту)
  clear ПОЛЕ             стереть текст поля
  pick [СПИСОК] ПУНКТ    выбрать пункт списка (или дату дд.мм.гггг)
  answer КНОПКА          ответить на сообщение
  scroll [up]            провести пальцем вверх (up: вниз), прокрутив экран
  back | menu            кнопка «назад» | открыть боковое меню
  camera ФАЙЛ | gallery ФАЙЛ | qr ФАЙЛ   снимок камеры, фото из галереи, кадр сканера
  gps ШИРОТА ДОЛГОТА     задать положение
  push ЗАГОЛОВОК ТЕКСТ   прислать push-сообщение
  open АДРЕС             перейти веб-страницей на адрес
  wait СЕКУНДЫ | screen | help | quit
Аргументы с пробелами берутся в кавычки.";

        public void RunConsole(TextReader input, TextWriter output)
        {
            WaitIdle(300, 1500);
            output.Write(Screen());
            output.Write("> ");
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var args = new List<string>();
                foreach (Match match in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
                {
                    args.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
                }
                if (args.Count == 0)
                {
                    output.Write("> ");
                    continue;
                }
                if (args[0] == "quit")
                {
                    break;
                }
                var result = Run(args);
                if (result != null)
                {
                    output.WriteLine(result);
                }
                WaitIdle(300, 3000);
                output.Write(Screen());
                output.Write("> ");
            }
        }

        private string Run(List<string> a)
        {
            string Arg(int i) => i < a.Count ? a[i] : null;
            try
            {
                switch (a[0])
                {
                    case "tap":
                        return Tap(Arg(1), a.Count > 2 ? int.Parse(a[2]) : 1) ? null : "нет такого на экране или нажатие не принято";
                    case "type":
                        return Type(Arg(1), Arg(2) ?? "") ? null : "нет такого поля";
                    case "clear":
                        return Clear(Arg(1)) ? null : "нет такого поля";
                    case "pick":
                        return (a.Count > 2 ? Pick(a[1], a[2]) : Pick(null, Arg(1))) ? null : "нет такого пункта";
                    case "answer":
                        return Answer(Arg(1)) ? null : "нет такой кнопки";
                    case "scroll":
                        return Scroll(Arg(1) == "up") ? null : "прокручивать некуда";
                    case "back":
                        Back();
                        return null;
                    case "menu":
                        return Menu() ? null : "меню нет";
                    case "camera":
                    case "gallery":
                    case "qr":
                        if (Arg(1) != null && !File.Exists(Arg(1)))
                        {
                            return "нет файла " + Arg(1);
                        }
                        return Give(a[0], Arg(1)) ? null : "сейчас ничего не ждёт: " + a[0];
                    case "gps":
                        SetPosition(double.Parse(a[1], CultureInfo.InvariantCulture), double.Parse(a[2], CultureInfo.InvariantCulture));
                        return null;
                    case "push":
                        return Push(Arg(1), Arg(2)) ? null : "push-сервис не зарегистрирован";
                    case "open":
                        return Open(Arg(1)) ? null : "веб-страницы на экране нет";
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(a[1], CultureInfo.InvariantCulture)));
                        return null;
                    case "screen":
                        return null;
                    default:
                        return Help;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
            {
                return Help;
            }
        }
    }
}
