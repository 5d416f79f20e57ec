// placeholder by the lead: "startscene" overwrites this file
public static class Start_Scene { public static void Build() { } }
