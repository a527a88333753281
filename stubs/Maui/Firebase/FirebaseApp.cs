// Stand-in for Firebase.FirebaseApp: initialising gives the one app.
using Android.Content;

namespace Firebase;

public class FirebaseApp
{
	private static readonly FirebaseApp _instance = new();

	public static FirebaseApp InitializeApp(Context context) => _instance;
}
