using Microsoft.Extensions.Logging;

namespace NotVPR_Remote;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

#if DEBUG
		builder.Logging.AddDebug();
#endif
		builder.ConfigureFonts(fonts =>
		{
			fonts.AddFont("NotoSansSymbols-Regular.ttf", "SymbolsFont");
		});
		
		return builder.Build();
	}
}
