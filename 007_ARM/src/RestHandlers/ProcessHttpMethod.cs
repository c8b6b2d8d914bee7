using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ARM.RestHandlers.Routes;
using Newtonsoft.Json.Linq;
using static System.Convert;
using static ARM.RestHandlers.MethodExtensions;

namespace ARM.RestHandlers
{
	// ReSharper disable once InconsistentNaming
	/// <summary>
	/// Класс обработки REST-запросов к серверу
	/// </summary>
	internal class ProcessHttpMethod
	{
		/// <summary>
		/// Текст/строка экспектед для даты
		/// </summary>
		protected static string StrDateExpected = MainVar.cDT.Qt();

		/// <summary>
		/// Текст/строка экспектед для времени
		/// </summary>
		protected static string StrTimeExpected = MainVar.cTime.Qt();

		/// <summary>
		/// Параметры запроса
		/// </summary>
		protected readonly Dictionary<string, object> BodyParams;

		/// <summary>
		/// Контекст HTTP-сервера
		/// </summary>
		private readonly HttpListenerContext _listener;

		/// <summary>
		/// Роут запроса
		/// </summary>
		protected readonly string Route;

		/// <summary>
		/// Обертка для подключения к БД
		/// </summary>
		protected readonly DM Dm;

		/// <summary>
		/// Параметры запроса
		/// </summary>
		protected readonly Dictionary<string, object> UrlParams;

		/// <summary>
		/// Тело запроса
		/// </summary>
		protected string Body;
		/// <summary>
		/// Токен для processHttpMethod-методов
		/// </summary>
		protected string Token;

		/// <summary>
		/// Информация о пользователе
		/// </summary>
		protected UserInfo uInfo;

		/// <summary>
		/// Конструктор класса ProcessHttpMethod (на вход принимает request и response REST-методов)
		/// </summary>
		/// <param name="listener">Контекст HTTP-сервера</param>
		/// <param name="dm">Дата-менеджер</param>
		public ProcessHttpMethod(HttpListenerContext listener, DM dm)
		{
			// _listener must be set first because the three readers use it. GetBodyParams reads
			// the request stream to the end, so it can run only once per request.
			_listener = listener;
			Dm = dm;
			UrlParams = GetUrlParams();
			BodyParams = GetBodyParams();
			Route = GetRoute();
		}

		/// <summary>
		/// Получить параметры запроса после символа '?' в route-методах
		/// </summary>
		/// <returns>Параметры запроса</returns>
		/// <exception cref="NullReferenceException"></exception>
		public Dictionary<string, object> GetUrlParams()
		{
			var result = new Dictionary<string, object>();
			var url = _listener.Request.RawUrl;

			// A URL without '?' yields null, not an empty dictionary. The Get extensions treat a
			// null dictionary as "not found".
			if (!url.Contains("?")) return null;

			var pars = url.Substring(url.IndexOf("?", StringComparison.CurrentCulture) + 1).Split('&');

			// A lone token parameter keeps everything after its first '=', so a token containing
			// '=' survives. Every other query string goes through the split below.
			if (pars.Length == 1 && pars[0].ToLower().StartsWith("token="))
				result.Add("token", pars[0].Substring(pars[0].IndexOf('=') + 1));
			else
				foreach (var par in pars)
				{
					var t = par.SplitRemoveEmpty("=");
					// A pair without a value throws out of the constructor. Keys are lowercased,
					// so a repeated name such as "a=1&A=2" makes Add throw.
					if (t.Length < 2) throw new NullReferenceException();

					result.Add(t[0].ToLower(), t[1]);
				}

			// When called from the constructor, uInfo has not been assigned yet.
			if (result.Count > 0)
				ApiLog.ToLogDebug(uInfo, "Url params: {0}",
					Environment.NewLine,
					string.Join("&", result.Select(p => $"{p.Key}={p.Value}"))
				);

			return result;
		}

		/// <summary>
		/// Создание словаря по объекту JSON
		/// </summary>
		/// <param name="jToken">Объект разбираемого JSON</param>
		/// <returns>Словарь параметр-значение</returns>
		private Dictionary<string, object> ParseJSON(JToken jToken)
		{
			//Объявление выходного словаря
			var result = new Dictionary<string, object>();

			//Проход по всему объекту разбора
			if (jToken != null && jToken.Count() == 0) return result;

			// Keys are lowercased, so handlers must look up lowercase names. Two keys differing
			// only in case make ToDictionary throw, and GetBodyParams then yields null. A body
			// that is not a JSON object fails the cast the same way.
			return jToken.Cast<KeyValuePair<string, JToken>>().ToDictionary<KeyValuePair<string, JToken>, string, object>(
				k => k.Key.ToLower(),
				k =>
				{
					// Nested objects become Dictionary<string, object>, arrays become string[] of
					// each element's text, and every other value becomes its string form.
					if (k.Value.Type == JTokenType.Object)
						return ParseJSON(k.Value); //Рекурсивный вызов разбора во вложенном объекте

					if (k.Value.Type == JTokenType.Array) //Массив
						{
							//Запись объекта разбора
							return k.Value.Select(v => v.ToString()).ToArray();
						}

					//Запись объекта разбора

					return k.Value.ToString();
				}
			);
		}

		/// <summary>
		/// Получение параметров из тела запроса
		/// </summary>
		/// <returns>Параметры запроса</returns>
		public Dictionary<string, object> GetBodyParams()
		{
			Body = string.Empty;
			using (var reader = new StreamReader(_listener.Request.InputStream))
				Body = reader.ReadToEnd();
			// An empty or invalid body, or one that is not an object, yields null BodyParams, not
			// an exception.
			try
			{
				//Прочитать значения тела запроса 
				var obj = JToken.Parse(Body);

				//Разбор json в словарь
				return ParseJSON(obj);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Чтение роута из http request
		/// </summary>
		/// <returns>Роут запроса</returns>
		public string GetRoute()
		{
			//Взятие из 'http://test/route?params' текста 'route?params'
			var request = _listener.Request.RawUrl;

			//Выяснить индекс '?'
			var idx = request.IndexOf('?');

			//Если нет '?', то все
			if (idx <= 0) return request;

			//Если есть '?', то отправить до нее
			return request.Substring(0, idx);
		}

		/// <summary>
		/// Получить описание метода, участвующего в обработке запроса
		/// </summary>
		/// <param name="route">Роут запроса</param>
		/// <param name="classType">Класс, реализующий функционал</param>
		/// <returns> Описание метода, участвующего в запросе</returns>
		protected static MethodInvokeStruct? GetMethodInfo(string route, Type classType)
		{
			//Из класса метод, у которого есть собственное описание, и в нем есть заданный Route
			var currentMethod = classType.GetMethods().FirstOrDefault(m =>
			{
				// Only public methods of the runtime type are searched, and the first match wins.
				// The request route, with trailing '/' removed, must equal the attribute's Route
				// exactly, so "/maket/" matches "/maket".
				var customAttr = m.GetCustomAttributes(true);

				return customAttr != null && customAttr.Length != 0 &&
				       customAttr.Any(a =>
				       {
					       var t = a as RouteAttribute;
					       return t != null && t.Route == route.TrimEnd('/');
				       });
			});

			if (currentMethod == null) return null;

			//Взять описание Route
			var routAttr = (RouteAttribute) currentMethod.GetCustomAttributes(true).FirstOrDefault(a =>
			{
				var t = a as RouteAttribute;
				return t != null && t.Route == route.TrimEnd('/');
			});

			return new MethodInvokeStruct(currentMethod, routAttr.IsTokenCheck, routAttr.IsUserPassCheck,
				routAttr.ContentType);
		}

		/// <summary>
		/// Получить ответ на REST-запрос передавая описанный метод заданному объекту
		/// </summary>
		/// <returns>Ответ на запрос</returns>
		public byte[] GetReply()
		{
			//Задать описание вызова метода
			var methodInfoStr = GetMethodInfo(Route, GetType());

			//Ответ
			object reply;

			if (!methodInfoStr.HasValue)
			{
				ApiLog.ToLogError(uInfo, "Bad Request");

				//Вернуть json ошибки
				return ReplyToByte(JsonReply.GetBadRequestError(Route), string.Empty);
			}

			var contentType = methodInfoStr.Value.ContentType;

			// JsonReply.Response is static. It is assigned only when unset, and the content type
			// is written to whichever response it holds.
			if (JsonReply.Response == null)
			{
				ApiLog.ToLogError(uInfo, "JsonReply.Response == null");
				JsonReply.Response = _listener.Response;
			}

			JsonReply.Response.ContentType = contentType;

			//Выяснить надо ли проверять токен
			if (methodInfoStr.Value.IsToken)
			{
				//Проверка токена
				var tokenRes = CheckHeaderToken();

				//Если токен не создан
				if (!tokenRes.IsValid)
				{
					try
					{
						return ReplyToByte(tokenRes.Response, contentType);
					}
					catch (Exception)
					{
						ApiLog.ToLogError(uInfo, "Internal Server Error: Error in token check");
						//Вернуть ошибку со статусом 'Internal Server Error'
						return ReplyToByte(
							JsonReply.GetInternalServerError(Route, "Error in token check"),
							contentType);
					}
				}

				Token = tokenRes.Response;
			}
			else
			{
				if (methodInfoStr.Value.IsUserPass)
				{
					var userRes = CheckHeaderUserPassword();

					if (!userRes.IsValid)
					{
						try
						{
							return ReplyToByte(userRes.Response, contentType);
						}
						catch
						{
							ApiLog.ToLogError(uInfo,
								"Internal Server Error: Error in user password check");
							//Вернуть ошибку со статусом 'Internal Server Error'
							return ReplyToByte(
								JsonReply.GetInternalServerError(Route,
									"Error in user password check"), contentType);
						}
					}

					Token = string.Empty;
                }
				else
				{
					Token = ""; //Default
				}
			}

			if (!string.IsNullOrEmpty(Body.Trim()))
				ApiLog.ToLogDebug(uInfo, "Request body:{0}{1}", Environment.NewLine, Body);

			//Вызов метода
			reply = methodInfoStr.Value.Method.Invoke(this, null);

			//Отправить ответ
			return ReplyToByte(reply, contentType);
		}

		/// <summary>
		/// Преобразования ответа на запрос в Byte
		/// </summary>
		/// <param name="reply">Объект для преобразования</param>
		/// <param name="contentType">Тип содержимого HTTP-ответа</param>
		/// <returns>Объект, преобразованный в Byte</returns>
		/// <exception cref="InvalidOperationException">Исключение при невозможности сконвертировать response в Image</exception>
		private byte[] ReplyToByte(object reply, string contentType)
		{
			try
			{
				// Any reply whose text contains "errors", in any case, is sent as application/json
				// whatever the route declares. This keeps error strings from image routes away
				// from ImageConverter.
				if (Convert.ToString(reply).ToLower().Contains("errors"))
				{
					contentType = "application/json";
					if (JsonReply.Response == null)
					{
						ApiLog.ToLogError(uInfo, "JsonReply.Response == null");
						JsonReply.Response = _listener.Response;
					}

					JsonReply.Response.ContentType = contentType;
				}
			}
			catch
			{
			} //reply пуст


			//Кодировать содержимое в зависимости от типа контента
			if (contentType == "image/png") return (byte[]) new ImageConverter().ConvertTo(reply, typeof(byte[]));

			// A null reply throws here.
			return Encoding.UTF8.GetBytes(reply.ToString());
		}

		/// <summary>
		/// Проверка контекст-токена
		/// </summary>
		/// <returns>Описание результата проверки - 'В случае прохождения проверки' и token</returns>
		public TokenCheckerStruct CheckHeaderToken()
		{
			//Взять параметры аутентификации
			var strAuth = _listener.Request.Headers.GetValues("Authorization");
			//Если нет ничего
			if (strAuth == null)
				return new TokenCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no authorization header"));

			//Взять первое значение
			strAuth[0] = strAuth[0];
			if (!strAuth[0].StartsWith("Token"))
				return new TokenCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no token in authorization header"));

			// Replace removes every "Token" substring, not just the prefix, so a token containing
			// that word changes before it is checked. The prefix test above is case-sensitive.
			strAuth[0] = strAuth[0].Replace("Token", "");
			strAuth[0] = strAuth[0].Trim();

			//Проверка токена
			if (!RequestLogin.CheckToken(strAuth[0], Config.Instance.Server))
				return new TokenCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: undefined user"));

			//Проверка успешна
			return new TokenCheckerStruct(true, strAuth[0]);
		}

		/// <summary>
		/// Проверка логин/пароль
		/// </summary>
		/// <returns>Описание результата проверки - 'В случае прохождения проверки' и логин/пароль в вид strUser|strPassword</returns>
		public UserPasswordCheckerStruct CheckHeaderUserPassword()
		{
			//Взять параметры аутентификации
			var strAuth = _listener.Request.Headers.GetValues("Authorization");
			//Если нет ничего
			if (strAuth == null)
				return new UserPasswordCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no authorization header"));

			//Взять первое значение
			strAuth[0] = strAuth[0];
			if (!strAuth[0].StartsWith("Basic"))
				return new UserPasswordCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no user or password in authorization header"));

			strAuth[0] = strAuth[0].Replace("Basic", string.Empty).Trim();
			// FromBase64String throws FormatException on malformed input, and GetReply has no try
			// around this call. The split is on ':', so "user:pa:ss" yields three parts and is
			// rejected.
			strAuth = Encoding.UTF8.GetString(Convert.FromBase64String(strAuth[0])).SplitRemoveEmpty(":");
			if (strAuth.Length != 2)
				return new UserPasswordCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no user or password in authorization header, or user or password contains symbol '|'"));

			//Взять пару пользователь/пароль
			var user = strAuth[0];
			var pass = strAuth[1];

			//Если один из пары пуст
			if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass))
				return new UserPasswordCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: no user or password in authorization header"));

			//Проверка пользователя
			string errMess;
			// This is the only place that sets uInfo. Log calls made earlier in the request run
			// with it unassigned.
			if (!RequestLogin.CheckUserPassword(user, pass, Config.Instance.Server, Dm, _listener, out uInfo, out errMess))
				return new UserPasswordCheckerStruct(false,
					JsonReply.GetUnauthorizedError(Route,
						"Access denied: authorization failed. " + errMess));

			//Проверка успешна. отдать user/password
			return new UserPasswordCheckerStruct(true, user + Environment.NewLine + pass);
		}

		/// <summary>
		/// Возвращает стандартное сообщение об ошибке в параметрах запроса.
		/// </summary>
		/// <param name="paramName">Название параметра</param>
		/// <param name="val">Значение</param>
		/// <param name="expected">Тип ожидаемого значения</param>
		/// <param name="isError">Признак ошибки (true - Error, false - Warn)</param>
		/// <param name="mes"></param>
		/// <returns>Сообщение о ошибке</returns>
		protected string GetParamsErrorResult(string paramName, string val, string expected = null, bool isError = true,
			string mes = null)
		{
			// Example: paramName "maket", val "x", expected "Int32" gives "Error in parameter
			// 'maket', value = 'x' (Int32 expected)".
			if (string.IsNullOrEmpty(mes))
				mes = $@"Error in parameter '{paramName}', value = '{val}'{(string.IsNullOrEmpty(expected) ? string.Empty : $@" ({expected} expected)")}";

			ApiLog.ToLog(uInfo, mes, isError ? MsgType.Error : MsgType.Warn);

			return JsonReply.GetBadRequestError(Route, mes);
		}

		/// <summary>
		/// Возвращает стандартное сообщение об ошибке в параметрах запроса.
		/// </summary>
		/// <param name="paramName">Название параметра</param>
		/// <param name="isUrlParams"></param>
		/// <param name="expected">Тип ожидаемого значения</param>
		/// <param name="isError">Признак ошибки (true - Error, false - Warn)</param>
		/// <param name="mes"></param>
		/// <returns>Сообщение о ошибке</returns>
		protected string GetParamsErrorResult(string paramName, bool isUrlParams = true, string expected = null, bool isError = true, string mes = null)
		{
			// A missing parameter or a null dictionary shows as an empty value.
			return GetParamsErrorResult(paramName, (isUrlParams ? UrlParams : BodyParams).GetStr(paramName), expected, isError, mes);
		}

		/// <summary>
		/// Ищет параметр в параметрах запроса. Если не находит - возвращает стандартное сообщение об ошибке в параметрах запроса.
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого параметра</typeparam>
		/// <param name="paramName">Название параметра</param>
		/// <param name="val">Найденное значение</param>
		/// <param name="errorResult">Результат неудачи</param>
		/// <param name="isUrlParams">Признак нахождения параметров в UrlParams/BodyParams</param>
		/// <param name="expected">Тип ожидаемого значения</param>
		/// <param name="isError">Тип ошибки (true - Error, false - Warn)</param>
		/// <param name="mes">Переопределенное сообщение</param>
		/// <returns>Найдено ли значение</returns>
		protected bool GetParamWithError<T>(string paramName, out T val, out string errorResult, bool isUrlParams = true, string expected = null, bool isError = true, string mes = null)
		{
			if (!(isUrlParams ? UrlParams : BodyParams).Get(paramName, out val))
			{
				errorResult = GetParamsErrorResult(paramName, isUrlParams, expected, isError, mes);
				return false;
			}

			errorResult = null;
			return true;
		}

		/// <summary>
		/// Ищет параметр в параметрах запроса. Если не находит - возвращает стандартное сообщение об ошибке в параметрах запроса (c подставленным значением параметра ожидаемого типа).
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого параметра</typeparam>
		/// <param name="paramName">Название параметра</param>
		/// <param name="val">Найденное значение</param>
		/// <param name="errorResult">Результат неудачи</param>
		/// <param name="isUrlParams">Признак нахождения параметров в UrlParams/BodyParams</param>
		/// <returns></returns>
		protected bool GetParamExpectedWithError<T>(string paramName, out T val, out string errorResult, bool isUrlParams = true)
		{
			// The expected text is the CLR type name, e.g. "Int32" for int.
			return GetParamWithError(paramName, out val, out errorResult, isUrlParams, typeof(T).Name);
		}

		/// <summary>
		/// Сообщение об внутренней ошибке сервера
		/// </summary>
		/// <param name="methodName">Название метода</param>
		/// <param name="ex">Исключение</param>
		/// <returns>Ответ с маркером внутренней ошибки</returns>
		protected string GetInternalServerError(string methodName, Exception ex = null)
		{
			ApiLog.ToLogError(uInfo, $@"Error in {methodName}", ex ?? new Exception());
			return JsonReply.GetInternalServerError(Route);
		}

		/// <summary>
		/// Записывает сообщение у лог с префиксом 'Result'
		/// </summary>
		/// <param name="strResult">Строка сообщения</param>
		protected void ResultToLog(string strResult)
		{
			ApiLog.ToLogDebug(uInfo, "Result:{0}{1}", Environment.NewLine, strResult);
		}

		/// <summary>
		/// Фильтрация параметров в теле запроса в блоке filter
		/// </summary>
		/// <param name="parameters">параметры из тела запроса</param>
		/// <param name="paramDenom">Денометатор параметра</param>
		/// <param name="eicCodes">Коды EIC</param>
		/// <param name="nodeDenoms">Денометатор(ы) узлов</param>
		/// <param name="paramValues">Параметр(ы) узлов</param>
		protected void GetBodyFilter(Dictionary<string, object> parameters, out string paramDenom, out List<string> eicCodes,
			out List<string> nodeDenoms, out List<string> paramValues)
		{
			paramDenom = null;
			eicCodes = new List<string>();
			nodeDenoms = new List<string>();
			paramValues = new List<string>();

			// filter must be a JSON object. The eic, node_denom and param_value entries are read
			// only when param_denom is non-empty after trimming.
			if (parameters.Get("filter", out Dictionary<string, object> filter) && filter.Count > 0)
			{
				paramDenom = filter.Get("param_denom", (string)null)?.Trim();

				if (!string.IsNullOrEmpty(paramDenom))
				{
					// Accepts a comma-separated string or a JSON array. Items are trimmed and
					// blanks dropped.
					if (filter.TryGetValue("eic", out var eic))
						eicCodes.AddRange((eic as string)?.SplitRemoveEmpty(",")
							.Select(s => s.Trim())
							.Where(s => !string.IsNullOrEmpty(s)) ?? (eic as string[])?.Select(s => s.Trim())
							.Where(s => !string.IsNullOrEmpty(s)) ?? new string[] { });

					if (filter.TryGetValue("node_denom", out var nodeDenom))
						nodeDenoms.AddRange((nodeDenom as string)?.SplitRemoveEmpty(",")
							.Select(s => s.Trim())
							.Where(s => !string.IsNullOrEmpty(s)) ?? (nodeDenom as string[])?.Select(s => s.Trim())
							.Where(s => !string.IsNullOrEmpty(s)) ?? new string[] { });

					// Unlike eic and node_denom, a string param_value is not split: "a,b" stays
					// one value.
					if (filter.TryGetValue("param_value", out var paramValue))
						paramValues.AddRange(paramValue is string paramValueStr
							? (string.IsNullOrEmpty(paramValueStr.Trim()) ? new string[] { } : new[] { paramValueStr.Trim() })
							: (paramValue as string[])?.Select(s => s.Trim())
							.Where(s => !string.IsNullOrEmpty(s)) ?? new string[] { });
				}
            }
		}

		/// <summary>
		/// Метод REST-запроса получения маркета САП
		/// </summary>
		/// <returns> Данные запроса</returns>
		protected string GetSAPMaketResult()
		{
			var r = new RequestMaket(Dm);

			try
			{
				var eicCodes = new List<string>();
				
				var drs = new List<int>();

				if (BodyParams == null)
					return GetParamsErrorResult(null, null, null, true, "Error in request body");

				if (!GetParamExpectedWithError("maket", out int maketId, out var err, false)) return err;

				// Only a string value is used here. A JSON array arrives as string[], the
				// conversion to string fails, and the codes are silently skipped.
				if (BodyParams.Get("pointofdelivery", out string str))
					eicCodes.AddRange(str.SplitRemoveEmpty(",").Select(s => s.Trim())
						.Where(s => !string.IsNullOrEmpty(s)));

				// Entries that are not integers are dropped, with int.MinValue as the marker, so a
				// literal int.MinValue is dropped too. Example: "1, x,3" gives [1, 3].
				if (BodyParams.Get("dr", out str))
					drs.AddRange(str.SplitRemoveEmpty(",")
						.Select(s => int.TryParse(s.Trim(), out var tmp) ? tmp : int.MinValue).Where(i => i > int.MinValue));

				// The date must match MainVar.cDT exactly. A null provider means the current
				// culture.
				if (!BodyParams.GetDt("datefrom", out var dt))
					return GetParamsErrorResult("datefrom", false, StrDateExpected);

				// Falls back to 1 when the value is absent or not convertible.
				var days = BodyParams.Get("days", 1);

				var percent = BodyParams.Get("groupby", (string)null);

				GetBodyFilter(BodyParams, out var paramDenom, out List<string> eicCodesFilter, out List<string> nodeDenoms, out List<string> paramValues);
				// Codes from the filter are appended to the pointofdelivery codes, and duplicates
				// are kept.
				eicCodes.AddRange(eicCodesFilter);

				ApiLog.ToLogDebug(uInfo, "MaketId: {0}; EICCodes: {1}; Drs: {2}; Dt: {3}; Days: {4};{5} Paramdenom: '{6}'; NodeDenoms: {7}, ParamValues: {8}",
					maketId,
					string.Join(", ", eicCodes.Select(e => e.Qt())),
					string.Join(", ", drs),
					dt.ToString(MainVar.cDT),
					days,
					!string.IsNullOrEmpty(percent) ? $" GroupBy: '{percent}';" : string.Empty,
					paramDenom,
					string.Join(", ", nodeDenoms.Select(d => d.Qt())),
					string.Join(", ", paramValues.Select(v => v.Qt()))
					);

				// Failures inside MaketGetSAP give an internal server error. Anything earlier
				// falls to the outer catch as a bad request.
				try
				{
					var serverMaketGetSAPResult = r.MaketGetSAP(maketId, eicCodes, drs, dt,
						days, percent, nodeDenoms, paramDenom, paramValues);
					ResultToLog(serverMaketGetSAPResult);

					return serverMaketGetSAPResult;
				}
				catch (Exception ex)
				{
					return GetInternalServerError("RequestMaket.MaketGetSAP", ex);
				}
			}
			catch (Exception ex)
			{
				ApiLog.ToLogError(uInfo,"Bad Request", ex);
				return JsonReply.GetBadRequestError(Route);
			}
		}
	}


	public static class MethodExtensions
	{
		public static bool Get<T>(this Dictionary<string, object> parameters, string name, out T val)
		{
			val = default(T);
			if (parameters != null && parameters.ContainsKey(name))
				try
				{
					// Convert.ChangeType cannot produce a TimeSpan, so a type converter parses
					// text such as "01:30:00".
					if (typeof(T) == typeof(TimeSpan))
					{
						var cvt = TypeDescriptor.GetConverter(typeof (T));
						val = (T)cvt.ConvertFrom(parameters[name]);
						return true;
					}
					// The conversion uses the current culture, and any failure returns false with
					// val at default. A value already of type T is returned unchanged, which is
					// how nested dictionaries come through.
					val = (T) ChangeType(parameters[name], typeof(T));
					return true;
				}
				catch
				{
					return false;
				}

			return false;
		}

		public static T Get<T>(this Dictionary<string, object> parameters, string name, T defaultVal)
		{
			if (!parameters.Get<T>(name, out var val)) return defaultVal;

			return val;
		}

		public static bool GetDt(this Dictionary<string, object> parameters, string name, out DateTime val, string format = null)
		{
			val = DateTime.MinValue;

			// On a parse failure val is DateTime.MinValue.
			if (parameters.Get(name, out string valStr))
				return DateTime.TryParseExact(valStr, format ?? MainVar.cDT, null, System.Globalization.DateTimeStyles.None, out val);

			return false;
		}

		public static string GetStr(this Dictionary<string, object> parameters, string name)
		{
			return parameters.Get(name, string.Empty);
		}

		private static string SqlLiteral(string value)
		{
			// Doubles single quotes and maps null to an empty literal. Example: O'Brien becomes
			// 'O''Brien'.
			return $"'{(value ?? string.Empty).Replace("'", "''")}'";
		}

		public static List<int> GetIdsByEICCodes(this DM dm, List<string> eicCodes)
		{
			// FilterFiders calls this only with a non-empty list. The result is null when no table
			// comes back.
			var qry = $"SELECT idfiders FROM t_fiders WHERE eiccode in ({string.Join(", ", eicCodes.Select(c => SqlLiteral(c.Trim())))}) AND eiccode is not null AND eiccode <> ''";
			var dt = dm.ExecQryNE(qry);

			return dt?.Rows.Cast<DataRow>().Select(r => ToInt32(r["idfiders"])).ToList();
		}

		public static List<int> FilterFiders(this DM dm, List<string> eicCodes, List<string> nodeDenoms, string paramDenom, List<string> paramValues, DateTime dt)
		{
			string eicCondition = null;

			// If no fider matches the EIC codes, eicCondition stays null and the EIC restriction
			// is dropped, not turned into an empty result.
			if (eicCodes.Count > 0)
			{
				var fiderIds = dm.GetIdsByEICCodes(eicCodes);

				if (fiderIds?.Count > 0)
				{
					eicCondition = string.Join(", ", fiderIds);

					Program.Logger.ToLogDebug("Fider ids by EIC-codes: {0}", eicCondition);
				}
			}

			// Each parameter value row must either have no date or carry the chosen date. The
			// chosen date is the latest one before dt, or the latest overall if none is earlier.
			// Example: rows dated 1 Jan and 1 Mar with dt = 15 Feb keep 1 Jan; with dt = 1 Dec of
			// the previous year they keep 1 Mar.
			var paramCondition = string.IsNullOrEmpty(paramDenom)
				? null
				: $@"ct.typedenom in ({string.Join(", ", nodeDenoms.Select(d => SqlLiteral(d.Trim())))})
		AND exists (SELECT 1 FROM t_nodeparam np WHERE np.idnode = ct.idnode AND np.paramdenom = '{paramDenom.Replace("'", "''")}' AND np.paramval is not null AND np.paramval <> ''{(paramValues.Count == 0 ? string.Empty : $" AND np.paramval in ({string.Join(", ", paramValues.Select(v => SqlLiteral(v)))})")} AND
		(np.dateval is null OR np.dateval = COALESCE(
			(SELECT max(dateval) FROM t_nodeparam npm WHERE npm.paramdenom = np.paramdenom AND npm.idnode = np.idnode AND npm.dateval < {MainVar.DateToDateTimeFormat(dt)}),
			(SELECT max(dateval) FROM t_nodeparam npm WHERE npm.paramdenom = np.paramdenom AND npm.idnode = np.idnode)
		)))";

			var qry = $@"
SELECT * FROM
(
	SELECT {MainVar.FuncPrefix}fgetnodefidersid(ct.idnode) fid FROM t_conftree ct
	WHERE {paramCondition ?? "1 = 1"}
) f
WHERE {(string.IsNullOrEmpty(eicCondition) ? "1 = 1" : $"fid in ({eicCondition})")}";

			var result = new List<int>();

			// With neither condition the result is an empty list and no query runs.
			if (!string.IsNullOrEmpty(eicCondition) || !string.IsNullOrEmpty(paramCondition))
			{
				DataTable fidersTable;

				// With only an EIC condition the ids from GetIdsByEICCodes are returned as is, and
				// the tree query is not run. Example: "5, 7" gives [5, 7].
				if (string.IsNullOrEmpty(paramCondition))
				{
					result = eicCondition.SplitRemoveEmpty(",").Select(id => int.TryParse(id.Trim(), out var i) ? i : 0).Where(id => id > 0).ToList();
				}
				else
				{
					Program.Logger.ToLogDebug("Final query:{0}{1}", Environment.NewLine, qry);

					// A failing query is logged and swallowed, so the caller gets an empty list.
					try
					{
						fidersTable = dm.ExecQry(DM.ExceptionAction.ThrowException, qry);
					}
					catch (Exception ex)
					{
						Program.Logger.ToLogError(ex.Message);
						fidersTable = null;
					}

					if (fidersTable != null)
					{
						result = fidersTable.Rows.Cast<DataRow>().Select(r => ToInt32(r["fid"])).ToList();

						Program.Logger.ToLogDebug($"Final fiders ids: {string.Join(", ", result)}");
					}
				}

			}

			return result;
		}
	}
}
