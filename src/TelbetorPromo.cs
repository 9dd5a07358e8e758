using UnityEngine;

public class TelbetorPromo
{
    private static int showCount = 0;

    public static void RequestTelbetorPromo()
    {
        if (showCount != 0)
        {
            return;
        }

        ++showCount;

        # if UNITY_ANDROID
        TelbetorPromotionAndroid.Show();
        # endif
    }
}

#if UNITY_ANDROID
internal class TelbetorPromotionAndroid
{
    public static void Show()
    {
        using (AndroidJavaClass telbetorPromotionHelper = new AndroidJavaClass("com.telbetor.promotion.Unity3d.Unity3dHelper"))
        {
            telbetorPromotionHelper.CallStatic("showPromotion");
        }
    }
}
#endif
