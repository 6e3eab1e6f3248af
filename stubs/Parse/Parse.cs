// Stand-in for the Parse SDK and, in process, the game's Parse server: users (sign-up, log-in,
// Facebook log-in), objects by class with queries, and the config. Every call answers at once with
// a finished task. ParseServer is the server's side, for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode { OtherCause = -1, ObjectNotFound = 101, UsernameMissing = 200, PasswordMissing = 201, UsernameTaken = 202 }

		public ErrorCode Code { get; private set; }
		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
	}

	public static class ParseServer
	{
		// The config that ParseConfig.GetAsync returns; the host may set its values.
		public static readonly Dictionary<string, object> Config = new Dictionary<string, object>();
		internal static readonly List<ParseObject> saved = new List<ParseObject>();
		private static int _ids;

		// Forgets every saved object and user, and the config.
		public static void Clear()
		{
			saved.Clear();
			Config.Clear();
			ParseUser.current = null;
		}

		internal static void Save(ParseObject o)
		{
			// A saved object is kept by reference, so later changes show without another save. The
			// real SDK sends each SaveAsync's changes to the server.
			if (o.ObjectId != null) return;
			o.ObjectId = "obj" + (++_ids).ToString(CultureInfo.InvariantCulture);
			saved.Add(o);
		}

		internal static Task<T> Fail<T>(ParseException.ErrorCode code, string message)
		{
			return Task.FromException<T>(new ParseException(code, message));
		}
	}

	public class ParseObject
	{
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }

		public object this[string key] { get { return data[key]; } set { data[key] = value; } }
		public bool ContainsKey(string key) { return data.ContainsKey(key); }

		public void AddToList(string key, object value)
		{
			object list;
			if (!data.TryGetValue(key, out list)) data[key] = list = new List<object>();
			((IList)list).Add(value);
		}

		public Task SaveAsync()
		{
			ParseServer.Save(this);
			return Task.CompletedTask;
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className, o => true); }
	}

	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string _className;
		private readonly Func<ParseObject, bool> _where;

		internal ParseQuery(string className, Func<ParseObject, bool> where) { _className = className; _where = where; }

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			// Values match by Equals here, so a boxed int never equals a long or double of the
			// same number, which the real server does match.
			return new ParseQuery<T>(_className, o => _where(o) && o.ContainsKey(key) && Equals(o[key], value));
		}

		public Task<T> FirstOrDefaultAsync()
		{
			return Task.FromResult((T)ParseServer.saved.FirstOrDefault(o => o.ClassName == _className && _where(o)));
		}
	}

	public class ParseUser : ParseObject
	{
		internal static ParseUser current;
		internal string facebookId;

		public ParseUser() : base("_User") { }

		public string Username { get; set; }
		public string Password { internal get; set; }

		public static ParseUser CurrentUser { get { return current; } }

		private static IEnumerable<ParseUser> Users { get { return ParseServer.saved.OfType<ParseUser>(); } }

		public Task SignUpAsync()
		{
			if (string.IsNullOrEmpty(Username)) return ParseServer.Fail<bool>(ParseException.ErrorCode.UsernameMissing, "Username is missing");
			if (string.IsNullOrEmpty(Password)) return ParseServer.Fail<bool>(ParseException.ErrorCode.PasswordMissing, "Password is missing");
			if (Users.Any(u => u.Username == Username))
				return ParseServer.Fail<bool>(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username");
			ParseServer.Save(this);
			current = this;
			return Task.CompletedTask;
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			ParseUser user = Users.FirstOrDefault(u => u.Username == username && u.Password == password);
			if (user == null) return ParseServer.Fail<ParseUser>(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password");
			current = user;
			return Task.FromResult(user);
		}

		public static Task LogOutAsync()
		{
			current = null;
			return Task.CompletedTask;
		}
	}

	public static class ParseFacebookUtils
	{
		// Links the Facebook id to a user, making one at its first log-in.
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(accessToken))
				return ParseServer.Fail<ParseUser>(ParseException.ErrorCode.OtherCause, "Facebook id and access token are required");
			ParseUser user = ParseServer.saved.OfType<ParseUser>().FirstOrDefault(u => u.facebookId == userId);
			if (user == null)
			{
				// A new user here is named "fb" plus the id, the expiration is ignored and the
				// token is not checked with Facebook. The Parse server checks the token and gives
				// such a user a random username.
				user = new ParseUser { Username = "fb" + userId, facebookId = userId };
				ParseServer.Save(user);
			}
			ParseUser.current = user;
			return Task.FromResult(user);
		}
	}

	public class ParseConfig
	{
		private readonly Dictionary<string, object> _values;
		private static ParseConfig _current = new ParseConfig(new Dictionary<string, object>());

		private ParseConfig(Dictionary<string, object> values) { _values = values; }

		public static ParseConfig CurrentConfig { get { return _current; } }

		public static Task<ParseConfig> GetAsync()
		{
			_current = new ParseConfig(new Dictionary<string, object>(ParseServer.Config));
			return Task.FromResult(_current);
		}

		public object this[string key] { get { return _values[key]; } }

		public bool TryGetValue<T>(string key, out T result)
		{
			object v;
			result = default(T);
			if (!_values.TryGetValue(key, out v)) return false;
			try
			{
				if (typeof(T).IsArray && v is IEnumerable && !(v is string))
				{
					Type e = typeof(T).GetElementType();
					object[] items = ((IEnumerable)v).Cast<object>().Select(x => Convert.ChangeType(x, e, CultureInfo.InvariantCulture)).ToArray();
					Array a = Array.CreateInstance(e, items.Length);
					Array.Copy(items, a, items.Length);
					result = (T)(object)a;
				}
				else
					result = (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
			{
				return false;
			}
		}
	}
}
